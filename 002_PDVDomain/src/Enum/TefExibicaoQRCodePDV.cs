/*
 * Where a TEF QR code is shown; values start at 1, leaving 0 unnamed.
 */
namespace PDV.Domain.Enum
{
    public enum TefExibicaoQRCodePDV
    {
        PinPad = 1,
        Aplicacao = 2
    }
}
