/*
 * Shapes the report of dead-lettered sync events: an envelope with terminal and company ids
 * holding a list of items. Each item mirrors a sync event and adds an attempt count, the last
 * error and an error category.
 */
using System;
using System.Collections.Generic;

namespace PDV.Domain.Sync
{
    public class SyncDeadLetterEnvelopeDto
    {
        public string TerminalId { get; set; }

        public string EmpresaId { get; set; }

        public List<SyncDeadLetterItemDto> DeadLetters { get; set; } = new List<SyncDeadLetterItemDto>();
    }

    public class SyncDeadLetterItemDto
    {
        public string EventId { get; set; }

        public string AggregateType { get; set; }

        public string AggregateId { get; set; }

        public string EventType { get; set; }

        /// <summary>
        /// PayloadVersion is 1 unless set.
        /// </summary>
        public int PayloadVersion { get; set; } = 1;

        public string Checksum { get; set; }

        public string CorrelationId { get; set; }

        public long Sequencia { get; set; }

        public string OperadorId { get; set; }

        public string CaixaId { get; set; }

        public DateTime? CreatedAt { get; set; }

        public int Attempts { get; set; }

        public string LastError { get; set; }

        public string ErrorCategoria { get; set; }

        /// <summary>
        /// Payload is a string here, unlike the object payload of SyncEventoDto.
        /// </summary>
        public string Payload { get; set; }
    }
}
