/*
 * Lists the NF-e emission modes; Desabilitado is 0, so it is the default value.
 */
namespace PDV.Domain.Enum
{
    public enum ModoEmissaoNFePJPDV
    {
        Desabilitado = 0,
        Perguntar = 1,
        Obrigar = 2
    }
}
