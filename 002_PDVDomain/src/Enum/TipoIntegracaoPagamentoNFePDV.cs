/*
 * Payment integration kinds for NF-e; Nenhum is 0, the default, and each provider has an explicit
 * code.
 */
namespace PDV.Domain.Enum
{
    public enum TipoIntegracaoPagamentoNFePDV
    {
        Nenhum = 0,
        TEFPaygo = 1,
        TEFCliSiTEF = 2,
        PIXSicoob = 3,
        PIXMercadoPago = 4,
        TEFElgin = 5
    }
}
