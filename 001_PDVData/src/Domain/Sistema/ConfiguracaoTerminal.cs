namespace PDV.Data.Domain.Sistema
{
    /// <summary>
    /// Configurações locais do terminal.
    /// </summary>
    public class ConfiguracaoTerminal
    {
        /// <summary>
        /// Emite as notas fiscais no ambiente de homologação.
        /// </summary>
        public bool AmbienteHomologacao { get; set; }

        /// <summary>
        /// Emite em contingência offline quando a SEFAZ não responde.
        /// </summary>
        public bool HabilitarContingenciaOffline { get; set; }

        /// <summary>
        /// Máximo de tentativas de envio de um evento de sincronização; nulo usa o padrão.
        /// </summary>
        public int? SyncMaxAttempts { get; set; }
    }
}
