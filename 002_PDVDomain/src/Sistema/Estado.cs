/*
 * Maps a row of the estado table: UF, name and IBS rate.
 */
using System.ComponentModel.DataAnnotations.Schema;
using PDV.Domain.Interfaces;
using PDV.Domain.Enum;
using PDV.Domain.Core;

namespace PDV.Domain.Sistema
{
    [Table("estado")]
    public class Estado : ModeloPDV
    {
        [Column("uf")]
        public string Uf { get; set; }

        [Column("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// The rate is kept as a decimal, with no range check.
        /// </summary>
        [Column("aliq_ibs")]
        public decimal AliquotaIBS { get; set; }
    }
}
