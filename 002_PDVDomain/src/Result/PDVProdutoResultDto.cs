/*
 * Result pairing a product Id with its stock quantity as a decimal.
 */
namespace PDV.Domain.Result
{
    public class PDVProdutoResultDto
    {
        public int Id { get; set; }
        public decimal Estoque { get; set; }
    }
}
