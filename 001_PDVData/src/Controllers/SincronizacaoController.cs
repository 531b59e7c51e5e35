/*
 * Sends point-of-sale records (sales, Sangria and Suprimento transfers, and the opening and
 * closing of a Movimento) to the server through VendaService and MovimentoService, then writes
 * each record's sync state back through the repositories. Single-record paths follow one pattern:
 * validate, build a request DTO, call the service, then set Sincronizado and clear the error, or
 * set Erro and store the exception message. They read every ResultDto the same way: an
 * unsuccessful result becomes an exception carrying its Error, and a successful one returns its
 * Data flag. Batch paths first query rows in NaoSincronizado or Erro state, so any record that
 * failed before is retried on a later run. The Gestor methods are a second step that sends only
 * record ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using PDV.Domain.Core;
using PDV.Domain.Financeiro;
using PDV.Domain.Request;
using PDV.Data.Repository;
using static System.Net.WebRequestMethods;
using PDV.Data.Utils;
using PDV.Data.Extensions;
using PDV.Data.Request;
using PDV.Domain.Vendas;
using PDV.Domain.Enum;
using PDV.Data.Services;
using PDV.Data.Rest;
using PDV.Data.Controllers;
using Serilog;

namespace PDV.Data.Controllers
{
    /// <summary>
    /// Records passed in are changed in place, so callers see the new SincronizacaoSituacao on the
    /// same object they passed. Methods named Buscar... only read, and the ones that call
    /// AtualizarSituacaoSincronizacao also write.
    /// </summary>
    public class SincronizacaoController
    {
        /// <summary>
        /// Each controller instance creates its own service and repository objects in these
        /// initializers. None of them is shared with other instances.
        /// </summary>
        private readonly VendaService _vendaService = new VendaService();
        private readonly MovimentoService _movimentoService = new MovimentoService();
        private readonly SangriaSuprimentoRepository _repositorySangriaSuprimento = new SangriaSuprimentoRepository();
        private readonly VendaRepository _vendaRepository = new VendaRepository();
        private readonly VendaItemRepository _vendaItemRepository = new VendaItemRepository();
        private readonly VendaPagRepository _vendaPagRepository = new VendaPagRepository();
        private readonly MovimentoRepository _movimentoRepository = new MovimentoRepository();
        private readonly MovimentoTituloRepository _movimentoTituloRepository = new MovimentoTituloRepository();
        public string errosConexaoApi { get; set; } = string.Empty;
        public string errosSincronizacao { get; set; } = string.Empty;


        /// <summary>
        /// Envia a sangria ou o suprimento para o servidor e atualiza a situação de sincronização do registro
        /// </summary>
        /// <param name="registro"></param>
        /// <param name="tipo"></param>
        public T SincronizarSangriaSuprimentoCompleto<T>(T registro, TipoTransferenciaPDV tipo) where T : SangriaSuprimento
        {
            // These three checks run before the try block, so their exceptions reach the caller
            // and the record's status stays as it was.
            if (registro == null)
                throw new Exception("Registro não encontrado");

            if (string.IsNullOrEmpty(registro.OperadorId))
                throw new Exception("Código do operador não informado");

            if (string.IsNullOrEmpty(registro.Id))
                throw new Exception("Código do registro não informado");


            try
            {
                // A successful call whose Data is false falls into the else branch and throws. The
                // catch below then turns it into Erro with the message "Transferência não
                // sincronizada".
                if (SincronizarTransferenciaContaAPI(registro, tipo))
                {
                    registro.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
                    registro.SincronizacaoErro = null;
                    return registro;
                }else
                    throw new Exception("Transferência não sincronizada");
            }
            catch (Exception e)
            {
                // Sets the status only on the object. SincronizarSangria and SincronizarSuprimento
                // are the callers shown that persist it.
                registro.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Erro;
                registro.SincronizacaoErro = e.Message;
                return registro;
            }
        }
        private bool SincronizarTransferenciaContaAPI(SangriaSuprimento request, TipoTransferenciaPDV tipo)
        {
            ResultDto<bool> result;

            // Picks the service call by tipo, not by the runtime type of request. Any value other
            // than the two cases throws, and the caller records that as Erro.
            switch (tipo)
            {
                case TipoTransferenciaPDV.Suprimento:
                    result = _movimentoService.SincronizarSuprimento(request as Suprimento);
                    break;
                case TipoTransferenciaPDV.Sangria:
                    result = _movimentoService.SincronizarSangria(request as Sangria);
                    break;
                default:
                    throw new Exception("Tipo de transferencia não informada");
            }

            // An unsuccessful result is rethrown with the service's Error text, which becomes the
            // stored SincronizacaoErro.
            if (result.Success)
                return result.Data;
            else
                throw new Exception(result.Error);
        }

        /// <summary>
        /// Método responsável por atualizar, enviar os itens da venda que foram adicionados, alterados ou
        /// deletados no banco de dados do pdv
        ///
        /// Envia a venda pendente para a nuvem para os campos concorrentes
        /// </summary>
        /// <param name="venda"></param>
        /// <param name="pagamentos"></param>
        /// <param name="itens"></param>
        public Venda SincronizarVendaCompleta(Venda venda, List<VendaPag> pagamentos, List<VendaItem> itens)
        {
            // Resets the status before any check. The item and payment checks sit inside the try,
            // so they end as Erro rather than escaping to the caller. For example, an empty
            // payments list leaves Erro with "Nenhum pagamento encontrado para a venda.".
            venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.NaoSincronizado;
            try{
                if (itens == null || itens.Count == 0)
                    throw new Exception("Nenhum item encontrado para a venda.");

                if (pagamentos == null || pagamentos.Count == 0)
                    throw new Exception("Nenhum pagamento encontrado para a venda.");

                var request = new SincronizarVendaPDVRequestDto()
                {
                    Venda = venda,
                    VendaItens = itens,
                    VendaPagamentos = pagamentos
                };

                // Items, payments and the sale header go out in one request, so they succeed or
                // fail together.
                if (SincronizarVendaApi(request))
                {
                    venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
                    venda.SincronizacaoErro = null;
                    return venda;
                }else
                    throw new Exception("Venda não sincronizada");
            }
            catch (Exception ex)
            {
                venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Erro;
                venda.SincronizacaoErro = ex.Message;
                return venda;
            }
        }

        /// <summary>
        /// Método para sincronizar apenas o registro da venda para o gestor
        /// Usado quando os dados do PDV já foram sincronizados completamente (itens e pagamentos)
        /// mas falta sincronizar a venda para o banco de dados do Gestor
        /// </summary>
        /// <param name="vendasGuid"></param>
        public bool SincronizarVendaGestor(List<string> vendasGuid)
        {
            // Takes a list of sale ids and returns false on any failure instead of throwing,
            // because SincronizarVendaGestorApi swallows exceptions.
            return SincronizarVendaGestorApi(vendasGuid);
        }

        /// <summary>
        /// Método responsável por sincronizar a venda com os itens e pagamentos do banco de dados do PDV
        /// Atualiza os dados no servidor
        /// </summary>
        /// <param name="venda"></param>
        public void SincronizarVenda(Venda venda)
        {
            // Loads the sale's items and payments from the local database by venda.Id before
            // sending.
            var itens = _vendaItemRepository.GetAllItensByVendaId(venda.Id);
            var pagamentos = _vendaPagRepository.GetAllPagamentosByVendaId(venda.Id);

            SincronizarVendaCompleta(venda, pagamentos, itens);

            // Persists whatever status SincronizarVendaCompleta left on the object, Sincronizado
            // or Erro. This write happens on both outcomes.
            _vendaRepository.AtualizarSituacaoSincronizacao(venda);
        }

        public List<Venda> BuscarVendasPendentes()
        {
            // Finds invoiced sales (Faturado) in either pending state, across all movements.
            return _vendaRepository.GetAll(new GetAllVendaRequest
            {
                SituacaoVenda = SituacaoVendaPDV.Faturado,
                SituacaoSincronizacao = new List<SituacaoSincronizacaoPDV>() { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro }
            });
        }

        public List<SincronizarVendaPDVRequestDto> BuscarDadosCompletosVendasPendentes(string movimentoId)
        {
            // Uses the same filter as BuscarVendasPendentes but limited to one movimentoId, so
            // only that movement's pending sales are sent.
            var vendas = _vendaRepository.GetAll(new GetAllVendaRequest
            {
                SituacaoVenda = SituacaoVendaPDV.Faturado,
                SituacaoSincronizacao = new List<SituacaoSincronizacaoPDV>() { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro },
                MovimentoId = movimentoId
            });

            var Requests = new List<SincronizarVendaPDVRequestDto>();
            // Makes two repository queries per sale. Five pending sales cost one GetAll plus ten
            // item and payment queries.
            foreach (var venda in vendas)
            {
                var itens = _vendaItemRepository.GetAllItensByVendaId(venda.Id);
                var pagamentos = _vendaPagRepository.GetAllPagamentosByVendaId(venda.Id);

                Requests.Add(new SincronizarVendaPDVRequestDto
                {
                    Venda = venda,
                    VendaItens = itens,
                    VendaPagamentos = pagamentos
                });
            }

            return Requests;
        }

        public List<Movimento> BuscarMovimentosPendentes()
        {
            // Only closed movements (Fechado) in NaoSincronizado or Erro count as pending.
            return _movimentoRepository.GetListaMovimento(new GetAllMovimentoRequest
            {
                Situacao = Data.Enums.SituacaoMovimento.Fechado,
                SituacaoSincronizacao = new List<SituacaoSincronizacaoPDV>() { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro }
            });
        }

        public void SincronizarVendasPendentes(string movimentoId)
        {
            try
            {
                // Each DTO holds the same Venda instance that the status updates below change and
                // persist.
                var request = BuscarDadosCompletosVendasPendentes(movimentoId);

                //TAMANHO DE CADA LOTE
                int tamanhoDoArray = 10;

                //ENVIO DO CHUNK PARA A API
                foreach (var subLista in request.ChunkBy(tamanhoDoArray))
                {
                    // Each chunk from ChunkBy is sent in a single SincronizarListaVendas call.
                    var result = _vendaService.SincronizarListaVendas(subLista.ToList());

                    // A null or unsuccessful result writes nothing, so the sales in that chunk
                    // keep NaoSincronizado or Erro and are loaded again on the next run.
                    if (result != null && result.Success)
                    {
                        foreach (var venda in subLista)
                        {
                            venda.Venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
                            venda.Venda.SincronizacaoErro = String.Empty;

                            // Saves each sale's status right after its chunk succeeds, before the
                            // Gestor step.
                            _vendaRepository.AtualizarSituacaoSincronizacao(venda.Venda);
                        }
                    }
                }

                //Sincroniza o registro da venda no gestor (somente o cabeçalho)
                if (!SincronizarVendaGestor(request.Select(x => x.Venda.Id).ToList()))
                {
                    // Sem o cabeçalho no gestor as vendas voltam para Erro e são reenviadas na próxima execução.
                    foreach (var venda in request)
                    {
                        // Covers every sale loaded at the start, including those just saved as
                        // Sincronizado in a successful chunk, whose status is replaced by Erro
                        // here.
                        venda.Venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Erro;
                        venda.Venda.SincronizacaoErro = "Falha ao sincronizar o registro da venda no gestor.";
                        _vendaRepository.AtualizarSituacaoSincronizacao(venda.Venda);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so callers see every exception this
                // method raises, including repository failures.
                throw;
            }
        }

        private bool SincronizarVendaApi(SincronizarVendaPDVRequestDto venda)
        {

            // Same result reading as the other single-record calls: Data on success, an exception
            // with Error otherwise. The exception is handled by SincronizarVendaCompleta's catch.
            ResultDto<bool> result = _vendaService.SincronizarVendaCompleta(venda);
            if (result.Success)
                return result.Data;
            else
                throw new Exception(result.Error);

        }

        /// <summary>
        /// Any failure, whether a service error or an exception, becomes false. The batch flow
        /// above then marks its sales Erro.
        /// </summary>
        private bool SincronizarVendaGestorApi(List<string> vendaGuids)
        {
            try
            {
                // Sends only the ids. The Gestor side gets header registration, not items or
                // payments.
                var request = new SincronizarRegistroPDVRequestDto
                {
                    ListaGuid = vendaGuids
                };

                ResultDto<bool> result = _vendaService.SincronizarVendaGestor(request);

                // A successful result with Data false returns false directly. An unsuccessful one
                // throws into the catch, which also returns false, so the error text is dropped.
                return result.Success ? result.Data : throw new Exception(result.Error);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public List<Suprimento> BuscarSuprimentosPendentes()
        {
            // Queries Suprimento rows in NaoSincronizado or Erro state, so earlier failures are
            // retried.
            return _repositorySangriaSuprimento.GetAllSuprimentoSangriaSincronizacao<Suprimento>(TipoTransferenciaPDV.Suprimento,
                new List<SituacaoSincronizacaoPDV>() { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro });
        }

        public List<Sangria> BuscarSangriasPendentes()
        {
            // Same query as BuscarSuprimentosPendentes, for the Sangria type.
            return _repositorySangriaSuprimento.GetAllSuprimentoSangriaSincronizacao<Sangria>(TipoTransferenciaPDV.Sangria,
                new List<SituacaoSincronizacaoPDV>() { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro });
        }

        public void SincronizarSangria(SangriaSuprimento item)
        {
            // If validation throws here (null record, missing OperadorId or Id), the repository
            // update below never runs. API failures return normally with Erro set, and that status
            // is then saved.
            SincronizarSangriaSuprimentoCompleto(item, TipoTransferenciaPDV.Sangria);
            // The typeof argument tells the repository which kind of transfer the item is, since
            // item is typed as the shared base SangriaSuprimento.
            _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Sangria), item);
        }

        public void SincronizarSuprimento(SangriaSuprimento item)
        {
            SincronizarSangriaSuprimentoCompleto(item, TipoTransferenciaPDV.Suprimento);
            // Same flow as SincronizarSangria, with Suprimento as both the service path and the
            // repository type.
            _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Suprimento), item);
        }

        private void SincronizarSangriasPendentes(List<Sangria> sangrias)
        {
            // Sends the whole list in one call. On a null or failed result no row changes, so all
            // of them stay pending for the next run.
            var result = _movimentoService.SincronizarListaSangria(sangrias);

            if (result != null && result.Success)
            {
                foreach (var item in sangrias)
                {
                    // Marks and saves each item one by one. An exception partway leaves the
                    // earlier items saved as Sincronizado.
                    item.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
                    item.SincronizacaoErro = String.Empty;

                    _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Sangria), item);
                }
            }
        }

        private void SincronizarSuprimentosPendentes(List<Suprimento> suprimentos)
        {
            // Same single call and all-or-nothing result handling as SincronizarSangriasPendentes.
            var result = _movimentoService.SincronizarListaSuprimento(suprimentos);

            if (result != null && result.Success)
            {
                foreach (var item in suprimentos)
                {
                    item.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
                    item.SincronizacaoErro = String.Empty;

                    _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Suprimento), item);
                }
            }
        }

        public void SincronizarSuprimentosSangriasPendentes()
        {
            // Both lists are read before either is sent, and Sangrias are sent before Suprimentos.
            // A failed Sangria batch does not stop the Suprimento batch, since neither method
            // throws on an unsuccessful result.
            var sangrias = BuscarSangriasPendentes();
            var suprimentos = BuscarSuprimentosPendentes();

            SincronizarSangriasPendentes(sangrias);
            SincronizarSuprimentosPendentes(suprimentos);
        }

        private Movimento ValidarMovimento(Movimento registro)
        {
            // Checks run in this order and the first one missing throws. The same instance is
            // returned unchanged when all pass.
            if (registro == null)
                throw new Exception("Registro não encontrado");

            if (string.IsNullOrEmpty(registro.Id))
                throw new Exception("Código do registro não informado");

            if (string.IsNullOrEmpty(registro.EmpresaId))
                throw new Exception("Código da empresa não informado");

            if (string.IsNullOrEmpty(registro.OperadorId))
                throw new Exception("Código do operador não informado");

            return registro;
        }

        /// <summary>
        /// Sincroniza a abertura do movimento
        /// </summary>
        /// <param name="movimento"></param>
        public Movimento SincronizarAberturaMovimento(Movimento movimento)
        {
            // Valida dados do movimento:
            Movimento movVal = ValidarMovimento(movimento);

            // Opening sends only the movement. Closing also includes its titles.
            var request = new SincronizarMovimentoPDVRequestDto()
            {
                Movimento = movVal
            };

            try
            {
                // The Sincronizando state is set on the object only. This method never calls the
                // repository, so the saved row is unchanged by it.
                movVal.SincronizacaoSituacaoAbertura = SituacaoSincronizacaoPDV.Sincronizando;
                if (SincronizarAberturaFechamentoMovimentoAPI(request, Data.Enums.TipoSincronizacaoMovimento.Abertura))
                {
                    movVal.SincronizacaoSituacaoAbertura = SituacaoSincronizacaoPDV.Sincronizado;
                    movVal.SincronizacaoErroAbertura = null;
                }
                else
                    throw new Exception("Transferência não sincronizada");
            }
            catch (Exception ex)
            {
                // Records Erro and the message on the object, then rethrows, so the caller always
                // receives the failure, unlike the closing overload's default.
                movVal.SincronizacaoSituacaoAbertura = SituacaoSincronizacaoPDV.Erro;
                movVal.SincronizacaoErroAbertura = ex.Message;
                throw;
            }
            return movVal;
        }

        /// <summary>
        /// Sincroniza o fechamento do movimento
        /// </summary>
        /// <param name="registroId"></param>
        public void SincronizarFechamentoMovimento(string registroId)
        {
            // Loads the movement by id. A missing one reaches the null check in the overload and
            // raises ApplicationException.
            var movimento = _movimentoRepository.Get(registroId);

            // Passes retornarErro true, so after Erro is saved the exception still propagates to
            // this method's caller.
            SincronizarFechamentoMovimento(movimento, true);
        }

        public Movimento SincronizarFechamentoMovimento(Movimento mov, Boolean retornarErro = false)
        {
            // This null check runs outside the try, so the exception always propagates, whatever
            // retornarErro is.
            if (mov == null)
                throw new ApplicationException("Movimento não encontrado");

            // Valida dados do movimento:
            Movimento movVal = ValidarMovimento(mov);
            // The titles of this movement travel with the closing request.
            var movementTit = _movimentoTituloRepository.GetMovimentoTitulos(movVal.Id, null);

            var request = new SincronizarMovimentoPDVRequestDto()
            {
                Movimento = movVal,
                Titulos = movementTit
            };

            try
            {
                // Saves Sincronizando before the call, so the stored row shows a closing in
                // progress while the request runs. The row is saved again on either outcome.
                movVal.SincronizacaoSituacaoFechamento = SituacaoSincronizacaoPDV.Sincronizando;
                _movimentoRepository.AtualizarSituacaoSincronizacao(movVal);

                if (SincronizarAberturaFechamentoMovimentoAPI(request, Data.Enums.TipoSincronizacaoMovimento.Fechamento))
                {
                    movVal.SincronizacaoSituacaoFechamento = SituacaoSincronizacaoPDV.Sincronizado;
                    movVal.SincronizacaoErroFechamento = null;
                    _movimentoRepository.AtualizarSituacaoSincronizacao(movVal);
                    return movVal;
                }
                else
                    throw new Exception("Transferência não sincronizada");
            }
            catch (Exception ex)
            {
                // Erro and the message are saved before the retornarErro choice, so the stored
                // state is the same whether the exception is rethrown or the movement is returned.
                movVal.SincronizacaoSituacaoFechamento = SituacaoSincronizacaoPDV.Erro;
                movVal.SincronizacaoErroFechamento = ex.Message;
                _movimentoRepository.AtualizarSituacaoSincronizacao(movVal);
                if (retornarErro)
                {
                    throw;
                }
                else
                    return movVal;
            }
        }

        private bool SincronizarAberturaFechamentoMovimentoAPI(SincronizarMovimentoPDVRequestDto request, Data.Enums.TipoSincronizacaoMovimento tipo)
        {
            ResultDto<bool> result = null;

            // Opening and closing go through the same service call. The DTO contents (titles or
            // none) differ between the two callers.
            result = _movimentoService.SincronizarMovimento(request);

            if (result.Success)
                return result.Data;
            else
                throw new Exception(result.Error);
        }

        public bool SincronizarMovimentoAPIGestor(string movimentoGuid)
        {
            try
            {
                // Wraps the single id in a one-element list for the shared
                // SincronizarRegistroPDVRequestDto shape.
                var request = new SincronizarRegistroPDVRequestDto
                {
                    ListaGuid = new List<string>() { movimentoGuid }
                };

                ResultDto<bool> result = _movimentoService.SincronizarMovimentoGestor(request);

                if (result.Success)
                    return result.Data;
                else
                    throw new Exception(result.Error);
            }
            catch (Exception ex)
            {
                // Every failure, whether an unsuccessful result, a false Data or an exception,
                // comes back as false with no status written and no message kept.
                return false;
            }
        }
        public bool SincronizarSangriaAPIGestor(string sangriaGuid)
        {
            try
            {
                var request = new SincronizarRegistroPDVRequestDto
                {
                    ListaGuid = new List<string>() { sangriaGuid }
                };

                // Same single-id wrapping and result reading as SincronizarMovimentoAPIGestor,
                // sent to the Sangria Gestor endpoint.
                ResultDto<bool> result = _movimentoService.SincronizarSangriaGestor(request);

                if (result.Success)
                    return result.Data;
                else
                    throw new Exception(result.Error);
            }
            catch (Exception ex)
            {
                // Failures become false here too, and the Sangria's stored status is not touched.
                return false;
            }
        }

        public bool SincronizarSuprimentoAPIGestor(string suprimentoGuid)
        {
            try
            {
                var request = new SincronizarRegistroPDVRequestDto
                {
                    ListaGuid = new List<string>() { suprimentoGuid }
                };

                // Sends the single Suprimento id to the Gestor endpoint.
                ResultDto<bool> result = _movimentoService.SincronizarSuprimentoGestor(request);

                if (result.Success)
                    return result.Data;
                else
                    throw new Exception(result.Error);
            }
            catch (Exception ex)
            {
                // Returns false on any failure and does not update the Suprimento's stored status.
                return false;
            }
        }

    }
}
