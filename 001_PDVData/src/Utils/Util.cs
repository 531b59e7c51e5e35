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
        /// Arredonda o valor para o número de casas informado (meio para cima); com truncar, as casas
        /// excedentes são descartadas, como nos valores de tributos.
        /// </summary>
        public static decimal Valor(this decimal valor, int casas, bool truncar = false)
        {
            if (!truncar)
                return Math.Round(valor, casas, MidpointRounding.AwayFromZero);

            var fator = (decimal)Math.Pow(10, casas);
            return Math.Truncate(valor * fator) / fator;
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
