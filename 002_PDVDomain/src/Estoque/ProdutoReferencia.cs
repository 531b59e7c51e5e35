/*
 * Maps table produto_referencia, where each row links one extra barcode to a product through
 * ProdutoId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Estoque
{
    [Table("produto_referencia")]
    public class ProdutoReferencia : Core.ModeloPDV
    {
        [Column("produto_id")]
        public string ProdutoId { get; set; }

        [Column("codigo_barra")]
        public string CodigoBarra { get; set; }
    }
}
