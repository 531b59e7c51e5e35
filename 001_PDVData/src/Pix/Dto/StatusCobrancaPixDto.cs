using PDV.Domain.Enum;
using System;

namespace PDV.Data.Pix.Dto
{
    /// <summary>
    /// Representa o status de uma cobrança PIX.
    /// </summary>
    public sealed class StatusCobrancaPixDto
    {
        /// <summary>Identificador da cobrança (txid)</summary>
        public string Id { get; set; }

        /// <summary>Status da cobrança</summary>
        public StatusCobrancaPixPDV Status { get; set; } = StatusCobrancaPixPDV.Pendente;

        /// <summary>Data/hora do pagamento (null se ainda não pago)</summary>
        public DateTime? DataPagamento { get; set; }

        /// <summary>ID end-to-end do PIX (null se ainda não pago)</summary>
        public string EndToEndId { get; set; }

        /// <summary>Nome do pagador (null se ainda não pago)</summary>
        public string PagadorNome { get; set; }

        /// <summary>CPF/CNPJ do pagador (null se ainda não pago)</summary>
        public string PagadorDocumento { get; set; }
    }
}
