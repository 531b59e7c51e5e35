using System;
using System.IO;
using PDV.Data.Enums;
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

        /// <summary>
        /// Pasta dos XML fiscais: XML/{CNPJ do emitente}/{tipo} na pasta da aplicação; com criar, a pasta é criada se não existir.
        /// </summary>
        public static string GetDiretorioXML(TipoDiretorioXML tipo, string cnpj, bool criar = true)
        {
            var diretorio = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", cnpj ?? string.Empty, tipo.ToString());
            if (criar)
                Directory.CreateDirectory(diretorio);
            return diretorio;
        }

        /// <summary>
        /// Grava o XML na pasta do tipo, como {data e hora}-{nome}.xml, e devolve o caminho.
        /// </summary>
        public static string SalvarArquivoXML(string xml, string nome, TipoDiretorioXML tipo, string cnpj)
        {
            var arquivo = Path.Combine(GetDiretorioXML(tipo, cnpj), $"{DateTime.Now:yyyyMMddHHmmssfff}-{nome}.xml");
            File.WriteAllText(arquivo, xml);
            return arquivo;
        }
    }
}
