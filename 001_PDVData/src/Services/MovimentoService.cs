using System.Collections.Generic;
using PDV.Data.Const;
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Financeiro;
using PDV.Domain.Request;

namespace PDV.Data.Services
{
    /// <summary>
    /// Envia ao Gestor os movimentos de caixa, sangrias e suprimentos. Devolve o resultado do
    /// servidor como veio: quem chama confere Success.
    /// </summary>
    public class MovimentoService
    {
        public ResultDto<bool> SincronizarSangria(Sangria request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_SANGRIA, request);
        }

        public ResultDto<bool> SincronizarSuprimento(Suprimento request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_SUPRIMENTO, request);
        }

        public ResultDto<bool> SincronizarListaSangria(List<Sangria> request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_LISTA_SANGRIA, request);
        }

        public ResultDto<bool> SincronizarListaSuprimento(List<Suprimento> request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_LISTA_SUPRIMENTO, request);
        }

        /// <summary>
        /// Abertura e fechamento vão pela mesma rota; no fechamento seguem os títulos.
        /// </summary>
        public ResultDto<bool> SincronizarMovimento(SincronizarMovimentoPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_MOVIMENTO, request);
        }

        public ResultDto<bool> SincronizarMovimentoGestor(SincronizarRegistroPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_MOVIMENTO_GESTOR, request);
        }

        public ResultDto<bool> SincronizarSangriaGestor(SincronizarRegistroPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_SANGRIA_GESTOR, request);
        }

        public ResultDto<bool> SincronizarSuprimentoGestor(SincronizarRegistroPDVRequestDto request)
        {
            return PDVClient.Post<ResultDto<bool>>(Endpoints.SINCRONIZACAO_SUPRIMENTO_GESTOR, request);
        }
    }
}
