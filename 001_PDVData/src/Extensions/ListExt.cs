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
            return lista
                .Select((item, indice) => new { item, indice })
                .GroupBy(x => x.indice / tamanho)
                .Select(g => g.Select(x => x.item).ToList())
                .ToList();
        }
    }
}
