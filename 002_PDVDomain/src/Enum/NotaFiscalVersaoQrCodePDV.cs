/*
 * QR-Code versions for fiscal notes, each value equal to its version number.
 */
using System;
using System.ComponentModel;

namespace PDV.Domain.Enum
{
    public enum NotaFiscalVersaoQrCodePDV
    {
        [Description("Versão 2.0 do QR-Code")]
        Versao2 = 2,

        [Description("Versão 3.0 do QR-Code")]
        Versao3 = 3
    }
}
