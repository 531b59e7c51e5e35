/*
 * Plain property bags for the sync outbox: a queued event record, an audit trail entry,
 * per-terminal status counters and a listing filter. SyncEnvelopeBuilder reads SyncOutboxRegistro
 * to build the v2 envelope, copying event identity, checksum, sequence, operator and cashier
 * fields. The retry and error bookkeeping stays local and is not copied. Dates are kept as strings
 * throughout.
 */
namespace PDV.Data.Repository
{
    /// <summary>Registro da outbox durável.</summary>
    public class SyncOutboxRegistro
    {
        public string EventId { get; set; }
        public string AggregateType { get; set; }
        public string AggregateId { get; set; }
        public string EventType { get; set; }
        /// <summary>
        /// Holds JSON text, which SyncEnvelopeBuilder parses into an object before sending; a null
        /// or empty value goes out as a null payload.
        /// </summary>
        public string Payload { get; set; }
        public int PayloadVersion { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Status, Attempts, MaxAttempts, NextAttemptAt, LastError and ErrorCategoria are never
        /// copied into the envelope, and EmpresaId and TerminalId reach it only as separate
        /// arguments to Montar.
        /// </summary>
        public int Attempts { get; set; }
        public int MaxAttempts { get; set; }
        public string NextAttemptAt { get; set; }
        public string LastError { get; set; }
        public string ErrorCategoria { get; set; }
        public string CorrelationId { get; set; }
        public long Sequencia { get; set; }
        public string Checksum { get; set; }
        public string EmpresaId { get; set; }
        public string TerminalId { get; set; }
        public string OperadorId { get; set; }
        public string CaixaId { get; set; }
        /// <summary>
        /// ParseUtc turns this into OccurredAt, so the string must be a timestamp it can parse or
        /// the send time replaces it.
        /// </summary>
        public string CreatedAt { get; set; }
    }

    /// <summary>Trilha de auditoria da outbox.</summary>
    public class SyncOutboxAuditoria
    {
        public long Id { get; set; }
        public string EventId { get; set; }
        public string Etapa { get; set; }
        public string Timestamp { get; set; }
        public string Status { get; set; }
        public int? Attempt { get; set; }
        public string Mensagem { get; set; }
        public int? HttpStatus { get; set; }
        public int? LatenciaMs { get; set; }
        public string Usuario { get; set; }
    }

    /// <summary>Contadores por status da outbox.</summary>
    public class SyncOutboxResumo
    {
        public string TerminalId { get; set; }
        public int Pendente { get; set; }
        public int Enviando { get; set; }
        public int Enviado { get; set; }
        public int Confirmado { get; set; }
        public int Erro { get; set; }
        public int DeadLetter { get; set; }
        public long SequenciaMaxConfirmada { get; set; }
        public string EventoMaisAntigoPendente { get; set; }
    }

    /// <summary>Filtro de listagem da outbox.</summary>
    public class SyncOutboxFiltro
    {
        public string Status { get; set; }
        public string EventId { get; set; }
        public string TerminalId { get; set; }
        public string OperadorId { get; set; }
        public string CaixaId { get; set; }
        public string CorrelationId { get; set; }
        public string AggregateType { get; set; }
        public string Termo { get; set; }
        public string DataInicio { get; set; }
        public string DataFim { get; set; }
    }
}
