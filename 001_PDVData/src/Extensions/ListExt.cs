using System.Collections.Generic;
using System.Linq;

namespace PDV.Data.Extensions
{
    public static class ListExt
    {
        /// <summary>
        /// Divide a lista em grupos de até tamanho itens, na ordem original.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this List<T> lista, int tamanho)
        {
            return lista.Chunk(tamanho).Select(grupo => grupo.ToList()).ToList();
        }
    }
}
