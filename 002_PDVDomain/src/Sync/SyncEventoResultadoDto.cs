/*
 * Reply to a sync batch: one result per event, matched by EventId, carrying result text, an
 * untyped aggregate reference, and error text and category.
 */
using System.Collections.Generic;

namespace PDV.Domain.Sync
{
    public class SyncResultadoEnvelopeDto
    {
        public List<SyncEventoResultadoDto> Resultados { get; set; } = new List<SyncEventoResultadoDto>();
    }

    public class SyncEventoResultadoDto
    {
        public string EventId { get; set; }

        public string Resultado { get; set; }

        public object AggregateRef { get; set; }

        public string Erro { get; set; }

        public string ErrorCategoria { get; set; }
    }
}
