/*
 * Carries a credit voucher's data as plain settable properties, and nothing here validates,
 * computes or links its values.
 */
namespace PDV.Data.Domain
{
    public class ValeCredito
    {
        public int CodigoInterno { get; set; }

        public string Numero { get; set; }

        public string ClienteId { get; set; }

        public string EmpresaId { get; set; }

        public decimal Valor { get; set; }

        public decimal ValorOriginal { get; set; }

        public string Situacao { get; set; }
    }
}
