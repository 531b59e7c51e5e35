/*
 * Extends ResultDto over an NFe with the authorization outcome: situation, access key, protocol
 * and its timestamp string, integer status code, web service reply, XML and query address.
 */
using PDV.Data.Rest;
using PDV.Domain.Enum;

namespace PDV.Data.Domain.Dto
{
    public class NotaFiscalAutorizarResultDto : ResultDto<NFe.Classes.NFe>
    {
        public SituacaoNFePDV SituacaoNFe { get; set; }

        public string ChaveAcesso { get; set; }

        public string Protocolo { get; set; }

        public string ProtocoloDH { get; set; }

        public int Cstat { get; set; }

        public string RetornoWebService { get; set; }

        public string XML { get; set; }

        public string EndConsulta { get; set; }
    }
}
