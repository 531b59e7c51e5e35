/*
 * Fetches one product by integer id via GET estoque/produto/{id}, returning the API's ResultDto
 * unchanged.
 */
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Result;

namespace PDV.Data.Services
{
    public class ProdutoService
    {
        public ResultDto<PDVProdutoResultDto> BuscarProduto(int id)
        {
            var result = PDVClient.Get<ResultDto<PDVProdutoResultDto>>($"estoque/produto/{id}");

            return result;
        }
    }
}
