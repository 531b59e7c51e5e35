/*
 * Card kinds numbered from zero upward, with NaoDefinido as default.
 */
namespace Cybevia.Framework.TCP.TEF.Enums
{
    public enum TefTipoCartao 
    {
        NaoDefinido = 0,
        Credito,
        Debito,
        Voucher,
        Frota,
        PrivateLabel,
        Outros
    }
}
