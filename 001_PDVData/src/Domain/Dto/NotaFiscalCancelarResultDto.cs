using PDV.Domain.Enum;
using PDV.Data.Rest;
using System;
using Serilog;
using NFe.Utils;
using NFe.Utils.NFe;

namespace PDV.Data.Domain.Dto;

/// <summary>
/// Extends the shared result with the fiscal outcome of a cancellation request.
/// </summary>
public class NotaFiscalCancelarResultDto : ResultDto
{
    public SituacaoNFePDV SituacaoNFe { get; set; }

    /// <summary>
    /// Cstat keeps the status code the tax authority returned, alongside the raw web service text.
    /// </summary>
    public int Cstat { get; set; }

    public string RetornoWebService { get; set; }

    public string ProtocoloCancelamento { get; set; }

    public string JustificativaCancelamento { get; set; }

    public string XmlEvento { get; set; }

    /// <summary>
    /// Nullable because a failed request may produce no event.
    /// </summary>
    public DateTime? DataEvento { get; set; }

    /// <summary>
    /// Identifica que o cancelamento foi aceito pela SEFAZ, mas fora do prazo
    /// legal (38374 — prazo superior a 24 horas). A nota fica Cancelada
    /// localmente (PDV impede reemissão, conforme regra do cliente), o que
    /// é diferente de erros reais de SEFAZ onde a nota pode ser tentada
    /// novamente ou ficar em rejeição.
    /// </summary>
    public bool ForaDoPrazo { get; set; }
}
