namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// Valores permitidos de status de cobranca PIX conforme documentacao do Sicoob.
    /// CONCLUIDA   - cobranca paga/liquidada no SPI
    /// REMOVIDA_PELO_USUARIO_RECEBEDOR - cancelada na API
    /// REMOVIDA_PELO_PSP - removida por expiracao ou liquidacao parcial
    /// ATIVA       - cobranca disponivel para pagamento
    /// </summary>
    public static class SicoobPixStatus
    {
        /// <summary>
        /// Status values are compared as exact uppercase strings, so these constants must match the
        /// provider's spelling character for character.
        /// </summary>
        public const string ATIVA = "ATIVA";
        public const string CONCLUIDA = "CONCLUIDA";
        public const string REMOVIDA_PELO_USUARIO_RECEBEDOR = "REMOVIDA_PELO_USUARIO_RECEBEDOR";
        public const string REMOVIDA_PELO_PSP = "REMOVIDA_PELO_PSP";
    }
}
