/*
 * Outcome of an NF-e emission; Autorizada is 0, so it is the default-initialised value.
 */
namespace PDV.Domain.Enum
{
    public enum ResultadoEmissaoNFe
    {
        Autorizada = 0,
        PendenteContingencia = 1,
        Rejeitada = 2,
        Falha = 3
    }
}
