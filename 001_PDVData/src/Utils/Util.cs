using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace PDV.Data.Utils
{
    /// <summary>
    /// Funções de apoio comuns aos repositórios e controllers.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Arredonda o valor para o número de casas informado, com o meio para cima; com
        /// arredondamentoABNT (NBR 5891, usado nos valores de tributos) o meio vai para o par.
        /// </summary>
        public static decimal Valor(this decimal valor, int casas, bool arredondamentoABNT = false)
        {
            return Math.Round(valor, casas, arredondamentoABNT ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero);
        }

        public static string GetTableName<T>()
        {
            return GetTableName(typeof(T));
        }

        /// <summary>
        /// Nome da tabela do atributo [Table] da classe ou de uma classe base.
        /// </summary>
        public static string GetTableName(Type type)
        {
            var atributo = type.GetCustomAttribute<TableAttribute>(true);
            if (atributo == null)
                throw new ApplicationException($"Classe {type.Name} sem atributo Table");

            return atributo.Name;
        }
    }
}
