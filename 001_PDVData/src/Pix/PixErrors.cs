/*
 * Holds the fixed Portuguese error messages that the PIX charge flow, certificate loading and
 * Sicoob API calls show to users, plus one helper that builds a detailed API error text. The
 * messages are `const` strings, so C# copies their values into each calling assembly when it is
 * compiled, and those callers must be rebuilt after any wording change.
 */
namespace PDV.Data.Pix
{
    /// <summary>
    /// Mensagens canônicas de erro do fluxo PIX/Sicoob.
    /// </summary>
    public static class PixErrors
    {
        public const string TITULO_NAO_E_PIX_GATEWAY =
            "O título informado não está configurado como PIX Gateway. O título precisa ser 'Pagamento instantâneo (PIX)' com Tipo PIX = 'Integrado (gateway)'.";

        public const string TITULO_SEM_CONTA_CORRENTE =
            "O título PIX Gateway precisa estar vinculado a uma conta corrente (no Gestor).";

        public const string CONTA_SEM_CHAVE_PIX =
            "A conta corrente vinculada ao título não tem chave PIX cadastrada (configure no Gestor).";

        public const string CHAVE_PIX_INVALIDA =
            "A chave PIX cadastrada na conta corrente não tem um formato válido (CPF, CNPJ, email, celular +55… ou chave aleatória).";

        public const string CONTA_SEM_CREDENCIAL_VINCULADA =
            "A conta corrente do título não tem credencial da API bancária (Sicoob) vinculada. Configure no Gestor e gere uma nova carga de dados.";

        /// <summary>
        /// The certificate loader uses this text in three cases: no configuration row, blank stored
        /// file text, and a file that decodes to zero bytes.
        /// </summary>
        public const string CERTIFICADO_OBRIGATORIO =
            "Certificado digital A1 da empresa não disponível na base de dados. Gere uma nova carga de dados.";

        public const string CERTIFICADO_INVALIDO =
            "Certificado digital A1 inválido, vencido ou sem chave privada. Verifique no Gestor e gere nova carga.";

        public const string AUTENTICACAO_FALHOU =
            "Sicoob recusou as credenciais (client_id/secret/scopes ou certificado mTLS).";

        public const string API_INDISPONIVEL =
            "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.";

        public const string API_RETORNOU_ERRO =
            "Sicoob retornou erro ao processar a requisição.";

        public const string COBRANCA_NAO_ENCONTRADA =
            "Cobrança PIX não encontrada.";

        public const string COBRANCA_JA_FINALIZADA =
            "Cobrança PIX já está em estado final (Pago, Expirado ou Cancelado).";

        /// <summary>
        /// Falls back to the generic API_RETORNOU_ERRO when the Sicoob message is null, empty or
        /// whitespace. Otherwise the message is appended after a prefix, so "timeout" becomes
        /// "Sicoob retornou erro: timeout".
        /// </summary>
        public static string ApiRetornouErroDetalhado(string mensagemSicoob) =>
            string.IsNullOrWhiteSpace(mensagemSicoob)
                ? API_RETORNOU_ERRO
                : "Sicoob retornou erro: " + mensagemSicoob;
    }
}
