namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// DTO para revisão de cobrança PIX
    /// </summary>
    public sealed class SicoobPixRevisaoRequest
    {
        /// <summary>
        /// Status da revisão: ATIVA, CONCLUIDA, REMOVIDA_PELO_USUARIO_RECEBEDOR, REMOVIDA_PELO_PSP
        /// </summary>
        public string Status { get; set; }
    }
}
