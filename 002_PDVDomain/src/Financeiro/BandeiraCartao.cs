/*
 * Card brand row in bandeira_cartao; property TipoBandeiraNFe is stored in column tipo_bandeira,
 * so the property and column names differ.
 */
using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("bandeira_cartao")]
    public class BandeiraCartao : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("tipo_bandeira")]
        public TipoBandeiraPDV TipoBandeiraNFe { get; set; }
    }
}
