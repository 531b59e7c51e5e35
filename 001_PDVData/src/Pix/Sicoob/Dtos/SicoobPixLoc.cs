using System;

namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// DTO para localização PIX Sicoob
    /// </summary>
    public sealed class SicoobPixLoc
    {
        /// <summary>
        /// Identificador da localização (null em criação)
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// URL de localização da cobrança
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Tipo de cobrança: cob (imediata) ou cobv (com vencimento)
        /// </summary>
        public string TipoCob { get; set; }

        /// <summary>
        /// Data/hora de criação
        /// </summary>
        public DateTime? Criacao { get; set; }
    }
}
