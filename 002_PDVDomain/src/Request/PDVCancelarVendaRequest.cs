/*
 * Carries the data for cancelling a sale. CancelarVendaPDVRequestDto is the request, with the
 * access key, justification, protocol, event XML and tokens. CancelarVendaContingenciaResultDto
 * reports the outcome, including whether a retry is allowed, the authorization data and cStat.
 */
using System;
using System.Collections.Generic;

namespace PDV.Domain.Request
{
    public class CancelarVendaContingenciaResultDto
    {
        public bool Success { get; set; }

        public bool PodeTentarNovamente { get; set; }

        public string Error { get; set; }

        public string ChaveAcesso { get; set; }

        public string ProtocoloCancelamento { get; set; }

        public DateTime? DataCancelamento { get; set; }

        public bool NotaFiscalAutorizada { get; set; }

        public string ProtocoloAutorizacao { get; set; }

        public string ProtocoloAutorizacaoDH { get; set; }

        public int Cstat { get; set; }
    }

    public class CancelarVendaPDVRequestDto
    {
        public string VendaId { get; set; }

        public string ChaveAcesso { get; set; }

        public string Justificativa { get; set; }

        public string UsuarioCancelamentoNome { get; set; }

        public string ProtocoloCancelamento { get; set; }

        public DateTime DataCancelamento { get; set; }

        public string XmlEvento { get; set; }

        /// <summary>
        /// Tokens starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<string> Tokens { get; set; } = new List<string>();
    }
}
