/*
 * Join row that pairs a Tributo with a TipoMovimentacao; TributoTipoMovSai rows sit under it
 * through TributoTipoMovId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    [Table("tributo_tipo_mov")]
    public class TributoTipoMov : Core.ModeloPDV
    {
        [Column("tipo_movimentacao_id")]
        public string TipoMovimentacaoId { get; set; }

        [Column("tributo_id")]
        public string TributoId { get; set; }
    }
}
