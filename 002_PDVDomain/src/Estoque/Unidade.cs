/*
 * Row of table unidade holding a description and a sigla, with Id inherited from ModeloPDV.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Estoque
{
    [Table("unidade")]
    public class Unidade : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("sigla")]
        public string Sigla { get; set; }
    }
}
