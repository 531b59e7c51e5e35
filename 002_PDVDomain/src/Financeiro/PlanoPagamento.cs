/*
 * Payment plan row from table plano_pagamento: installment count, interval days and interval type,
 * a condition string, a default discount and an internal code. PlanoPagamentoTitulo links each
 * plan to its titles.
 */
using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("plano_pagamento")]
    public class PlanoPagamento : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("quantidade_parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column("intervalo_dias")]
        public int IntervaloDias { get; set; }

        [Column("tipo_intervalo")]
        public TipoIntervaloPlanoPagamentoPDV TipoIntervalo { get; set; }

        [Column("condicao_pagamento")]
        public string CondicaoPagamento { get; set; }

        [Column("desconto_padrao")]
        public decimal DescontoPadrao { get; set; }

        [Column("codigo_interno")]
        public int CodigoInterno { get; set; }

        /// <summary>
        /// Display text is Descricao, a dash and the member name of TipoIntervalo; an undefined
        /// enum value prints as its number.
        /// </summary>
        public override string ToString()
        {
            return $"{Descricao} - {TipoIntervalo}";
        }
    }
}
