using PDV.Data.Const;
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Request;
using PDV.Domain.Result;

namespace PDV.Data.Services
{
    /// <summary>
    /// Asks the back office whether a customer's credit limit covers an amount.
    /// </summary>
    public class PessoaService
    {
        public ResultDto<PDVPessoaValidarLimiteCreditoResultDto> ValidarLimiteCredito(PessoaValidarLimiteCreditoPDVRequestDto request)
        {
            var result = PDVClient.Post<ResultDto<PDVPessoaValidarLimiteCreditoResultDto>>(Endpoints.PESSOA_VALIDAR_LIMITE, request);

            return result;
        }
    }
}
