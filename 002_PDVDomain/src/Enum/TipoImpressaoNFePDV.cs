using System;

namespace PDV.Domain.Enum
{
    /// <summary>
    /// Only 4 and 5 are defined; the numbers are set explicitly and must stay as they are.
    /// </summary>
    public enum TipoImpressaoNFePDV
    {
        /// <summary>
        /// Simplificado (consulta via chave de acesso emitida em contingência pelo SCAN)
        /// </summary>
        Simplificado = 4,

        /// <summary>
        /// NFC-e 
        /// </summary>
        NFCe = 5,
    }
}
