/*
 * Pushes Sangria, Suprimento, movement, sale and permission-token records to the PDV API, each
 * through its own POST endpoint. Every method unwraps the ResultDto<bool> the same way. On Success
 * it returns Data. Otherwise it throws a plain Exception carrying the server's Error text, so
 * callers see failures as exceptions rather than as a false return.
 */
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Sistema;
using System;
using PDV.Domain.Financeiro;
using PDV.Domain.Request;
using Serilog;

namespace PDV.Data.Services
{
    public class SincronizacaoApiService
    {
        public bool SincronizarSangria(Sangria request)
        {
            // When Success is true and Data is false, false is still returned, so false means the
            // call succeeded but the server reported false.
            var response = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarsangria", request, false);

            if (response.Success)
                return response.Data;
            else
                throw new Exception(response.Error);
        }
        public bool SincronizarSuprimento(Suprimento request)
        {
            var response = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarsuprimento", request, false);

            if (response.Success)
                return response.Data;
            else
                throw new Exception(response.Error);
        }
        public bool SincronizarMovimento(SincronizarMovimentoPDVRequestDto request)
        {
            var response = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarMovimento", request, false);

            if (response.Success)
                return response.Data;
            else
                throw new Exception(response.Error);
        }
        public bool SincronizarVenda(SincronizarVendaPDVRequestDto request)
        {
            var response = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarvenda", request, false);

            if (response.Success)
                return response.Data;
            else
                throw new Exception(response.Error);
        }
        public bool SincronizarPermissaoToken(SincronizarPermissaoTokenPDVRequestDto request)
        {
            // This method follows the same Success/Error contract as the others, unlike
            // PermissaoTokenService, which returns the raw ResultDto.
            var response = PDVClient.Post<ResultDto<bool>>("pdv/sincronizarpermissaotoken", request, false);

            if (response.Success)
                return response.Data;
            else
                throw new Exception(response.Error);
        }
    }
}
