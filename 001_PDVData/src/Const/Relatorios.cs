/*
 * Maps each printed document to its layout file name; each value is a bare file name with the
 * .repx extension and no folder.
 */
namespace PDV.Data.Const
{
    public static class Relatorios
    {
        public const string FechamentoCaixa = "FECHCAIXA0001.repx";
        public const string Suprimento = "SUPRIMENTO0001.repx";
        public const string Sangria = "SANGRIA0001.repx";
        public const string Orcamento = "ORC0001.repx";
        public const string NFCe = "NFCE.repx";
        public const string ComprovantePrazo = "PRAZO0001.repx";
        public const string AberturaCaixa = "ABERTCAIXA0001.repx";
    }
}
