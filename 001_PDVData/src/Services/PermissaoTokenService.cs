/*
 * Posts permission tokens to the PDV API for synchronisation, either as a list or as a single
 * manager request, and hands the ResultDto back unchecked.
 */
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Sistema;
using PDV.Domain.Request;
using System.Collections.Generic;
using PDV.Domain.Result;

namespace PDV.Data.Services
{
    public class PermissaoTokenService
    {
        public ResultDto<bool> SincronizarListaPermissaoToken(List<PermissaoToken> request)
        {
            var result = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarlistapermissaotoken", request, false);
            return result;
        }

        /// <summary>
        /// The result is returned as-is, so callers must check Success themselves.
        /// </summary>
        public ResultDto<bool> SincronizarPermissaoTokenGestor(SincronizarRegistroPDVRequestDto request)
        {
            var result = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarpermissaotokengestor", request, false);
            return result;
        }
    }
}
