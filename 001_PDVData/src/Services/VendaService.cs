using System.Collections.Generic;
using PDV.Data.Const;
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Request;

namespace PDV.Data.Services
{
    /// <summary>
    /// Envia as vendas ao Gestor. Devolve o resultado do servidor como veio: quem chama confere Success.
    /// </summary>
    public class VendaService
    {
        public ResultDto<bool> SincronizarVendaCompleta(SincronizarVendaPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_VENDA, request);
        }

        public ResultDto<bool> SincronizarListaVendas(List<SincronizarVendaPDVRequestDto> request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_LISTA_VENDA, request);
        }

        /// <summary>
        /// Só o cabeçalho das vendas, pelos ids, no banco do Gestor.
        /// </summary>
        public ResultDto<bool> SincronizarVendaGestor(SincronizarRegistroPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_VENDA_GESTOR, request);
        }
    }
}
