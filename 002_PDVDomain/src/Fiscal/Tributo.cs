/*
 * Tributo row in table tributo; Produto.TributoId and TributoTipoMov point to it.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    [Table("tributo")]
    public class Tributo : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }
    }
}
