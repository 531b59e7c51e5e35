/*
 * Result shape for a credit voucher: id, number, balance and status text.
 */
namespace PDV.Domain.Result
{
    public class PDVValeCreditoResultDto
    {
        public int ValeId { get; set; }

        public string Numero { get; set; }

        public decimal Saldo { get; set; }

        public string Situacao { get; set; }
    }
}
