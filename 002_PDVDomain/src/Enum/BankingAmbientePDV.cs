/*
 * Selects which banking API environment a credential targets: Sandbox or Producao.
 */
namespace PDV.Domain.Enum
{
    public enum BankingAmbientePDV
    {
        Sandbox = 1,
        Producao = 2
    }
}
