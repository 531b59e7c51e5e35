/*
 * QR code display targets, and no member has value zero.
 */
namespace Cybevia.Framework.TCP.TEF.Enums
{
    public enum TefTipoExibicaoQRCode
    {
        PinPad = 1,
        Aplicacao = 2
    }
}
