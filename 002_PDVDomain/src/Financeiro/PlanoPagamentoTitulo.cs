/*
 * Join row in plano_pagamento_titulo that pairs one payment plan id with one title id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("plano_pagamento_titulo")]
    public class PlanoPagamentoTitulo : Core.ModeloPDV
    {
        [Column("plano_pagamento_id")]
        public string PlanoPagamentoId { get; set; }

        [Column("titulo_id")]
        public string TituloId { get; set; }
    }
}
