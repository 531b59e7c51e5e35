/*
 * Distinguishes the NFe and NFCe invoice models; no member has value zero.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum ModeloNFePDV
    {
        NFE = 1,
        NFCe = 2,
    }
}
