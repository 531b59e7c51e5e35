/*
 * Holds constant file names for a background image and three INI settings files: local, connection
 * and keyboard.
 */
namespace PDV.Data.Const
{
    public static class Arquivos
    {
        public const string BACKGROUND = "background.png";
        public const string CONFIG_LOCAL = "config.ini";
        public const string CONFIG_CONEXAO = "configconexao.ini";
        public const string CONFIG_TECLADO = "configteclado.ini";
    }
}
