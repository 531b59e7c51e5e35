/*
 * Outgoing sync batch: an envelope with terminal and company ids and a list of events. Each event
 * is identified by EventId and tied to an aggregate type and id, with a checksum, correlation id,
 * sequence number and an untyped payload.
 */
using System;
using System.Collections.Generic;

namespace PDV.Domain.Sync
{
    public class SyncEventoEnvelopeDto
    {
        public string TerminalId { get; set; }

        public string EmpresaId { get; set; }

        public List<SyncEventoDto> Eventos { get; set; } = new List<SyncEventoDto>();
    }

    public class SyncEventoDto
    {
        public string EventId { get; set; }

        public string AggregateType { get; set; }

        public string AggregateId { get; set; }

        public string EventType { get; set; }

        public int PayloadVersion { get; set; } = 1;

        public string Checksum { get; set; }

        public string CorrelationId { get; set; }

        public long Sequencia { get; set; }

        public string OperadorId { get; set; }

        public string CaixaId { get; set; }

        /// <summary>
        /// OccurredAt is non-nullable, unlike CreatedAt on dead-letter items.
        /// </summary>
        public DateTime OccurredAt { get; set; }

        public object Payload { get; set; }
    }
}
