using PDV.Domain.Enum;
using System;

namespace PDV.Data.Pix.Dto
{
    /// <summary>
    /// Resultado da criação de uma cobrança PIX Dinâmica.
    /// </summary>
    public sealed class CobrancaPixResultDto
    {
        /// <summary>Identificador da cobrança (txid - máximo 35 caracteres)</summary>
        public string Id { get; set; }

        /// <summary>Identificador da transação</summary>
        public string TxId { get; set; }

        /// <summary>Código PIX Copia e Cola (payload EMV)</summary>
        public string QrCodePayload { get; set; }

        /// <summary>URL do Location que gerou o QR Code</summary>
        public string Location { get; set; }

        /// <summary>Valor da cobrança</summary>
        public decimal Valor { get; set; }

        /// <summary>Data/hora de expiração</summary>
        public DateTime DataExpiracao { get; set; }

        /// <summary>Tempo de expiração em segundos a partir da criação</summary>
        public int ExpiracaoSegundos { get; set; }

        /// <summary>Status da cobrança</summary>
        public StatusCobrancaPixPDV Status { get; set; } = StatusCobrancaPixPDV.Pendente;
    }
}
