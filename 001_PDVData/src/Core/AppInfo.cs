using PDV.Data.Domain.Sistema;
using TerminalPDV = PDV.Domain.Sistema.TerminalPDV;

namespace PDV.Data.Core
{
    /// <summary>
    /// Sessão do PDV: o front end preenche estes dados após o login e os repositórios, controllers e
    /// serviços os leem.
    /// </summary>
    public static class AppInfo
    {
        public static Empresa Empresa { get; set; }

        public static Configuracao ConfiguracaoGestor { get; set; }

        public static TerminalPDV Terminal { get; set; }

        public static Usuario Operador { get; set; }

        public static ConfiguracaoConexaoLocal DadosConexaoAPI { get; set; }

        public static ConfiguracaoTerminal ConfiguracaoTerminal { get; set; }
    }
}
