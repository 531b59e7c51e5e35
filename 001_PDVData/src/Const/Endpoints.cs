/*
 * Holds the server route strings the point-of-sale client calls: system and licence routes,
 * authentication, a hub path, sale and cash-movement synchronisation, a registration-data zip
 * download and a credit-limit check.
 */
namespace PDV.Data.Const
{
    public static class Endpoints
    {
        public const string SISTEMA_INFO = "sistema/info";

        public const string AUTENTICACAO = "autenticar";

        public const string VALIDAR_LICENCA = "sistema/licenca";

        public const string REGISTRAR_LICENCA = "sistema/registrarLicenca";

        public const string REGISTRAR_SERIAL = "sistema/registrarSerial";
        
        public const string CONNECTION_HUB = "hub/pdv";

        /// <summary>
        /// These are public const, so each referencing assembly copies the value at compile time;
        /// after changing one, rebuild every project that uses it.
        /// </summary>
        public const string SINCRONIZACAO_VENDA = "pdv/sincronizarvenda";
        public const string SINCRONIZACAO_LISTA_VENDA = "pdv/sincronizarlistavenda";
        public const string SINCRONIZACAO_VENDA_GESTOR = "pdv/sincronizarvendagestor";
        /// <summary>
        /// Casing differs from the neighbouring entries and is kept exactly as written.
        /// </summary>
        public const string SINCRONIZACAO_MOVIMENTO = "pdv/sincronizarMovimento";
        public const string SINCRONIZACAO_SANGRIA = "pdv/sincronizarsangria";
        public const string SINCRONIZACAO_SUPRIMENTO = "pdv/sincronizarsuprimento";
        public const string SINCRONIZACAO_LISTA_SANGRIA = "pdv/sincronizarlistasangria";
        public const string SINCRONIZACAO_LISTA_SUPRIMENTO = "pdv/sincronizarlistasuprimento";
        public const string SINCRONIZACAO_MOVIMENTO_GESTOR = "pdv/sincronizarmovimentogestor";
        public const string SINCRONIZACAO_SUPRIMENTO_GESTOR = "pdv/sincronizarsuprimentogestor";
        public const string SINCRONIZACAO_SANGRIA_GESTOR = "pdv/sincronizarsangriagestor";
        public const string DONWLOADCADASTROS = "static/pdv/cadastro.zip";
        public const string PESSOA_VALIDAR_LIMITE = "pessoas/pessoa/validarLimiteCredito";
    }
}
