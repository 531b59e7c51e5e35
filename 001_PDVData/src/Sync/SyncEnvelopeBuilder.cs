using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using PDV.Data.Repository;
using PDV.Domain.Sync;

namespace PDV.Data.Sync
{
    /// <summary>
    /// Converte registros da outbox local para o envelope do contrato v2.
    /// </summary>
    public static class SyncEnvelopeBuilder
    {
        /// <summary>
        /// A null batch yields an envelope with an empty event list. Events keep the order of the
        /// batch, so Sequencia order is whatever the caller passed in.
        /// </summary>
        public static SyncEventoEnvelopeDto Montar(
            string terminalId,
            string empresaId,
            IEnumerable<SyncOutboxRegistro> lote)
        {
            // Payload text is parsed into a JSON token tree so it is sent as nested JSON rather
            // than as an escaped string. An empty payload is sent as null.
            return new SyncEventoEnvelopeDto
            {
                TerminalId = terminalId,
                EmpresaId = empresaId,
                Eventos = (lote ?? Enumerable.Empty<SyncOutboxRegistro>()).Select(reg => new SyncEventoDto
                {
                    EventId = reg.EventId,
                    AggregateType = reg.AggregateType,
                    AggregateId = reg.AggregateId,
                    EventType = reg.EventType,
                    PayloadVersion = reg.PayloadVersion,
                    Checksum = reg.Checksum,
                    CorrelationId = reg.CorrelationId,
                    Sequencia = reg.Sequencia,
                    OperadorId = reg.OperadorId,
                    CaixaId = reg.CaixaId,
                    OccurredAt = ParseUtc(reg.CreatedAt),
                    Payload = string.IsNullOrEmpty(reg.Payload)
                        ? (object)null
                        : JsonConvert.DeserializeObject(reg.Payload)
                }).ToList()
            };
        }

        /// <summary>
        /// An empty or unparseable timestamp falls back to the current UTC time, so OccurredAt is
        /// never left unset. A value with a Z or an offset is converted to UTC; one with no zone
        /// marker is taken as UTC, as created_at is written.
        /// </summary>
        public static DateTime ParseUtc(string iso)
        {
            if (string.IsNullOrEmpty(iso)) return DateTime.UtcNow;
            return DateTime.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime dt)
                ? dt
                : DateTime.UtcNow;
        }
    }
}
