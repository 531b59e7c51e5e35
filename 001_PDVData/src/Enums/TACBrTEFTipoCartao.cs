/*
 * Enumerates card kinds; teftcNaoDefinido is value zero, so it is the default.
 */
namespace PDV.Data.Enums
{
    public enum TACBrTEFTipoCartao
    {
        teftcNaoDefinido,
        teftcCredito,
        teftcDebito,
        teftcVoucher,
        teftcFrota,
        teftcPrivateLabel,
        teftcOutros
    }
}
