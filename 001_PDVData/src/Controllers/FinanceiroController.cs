/*
 * Drives the life of a cash-register movement (Movimento): opening it with an initial amount,
 * finding the open one, rebuilding its per-title totals from supplies, withdrawals and invoiced
 * sales, and closing it. It also registers supplies and withdrawals and checks a customer's credit
 * limit. Every method reads shared global state from AppInfo (operator, terminal and
 * ConfiguracaoGestor settings) and reports failures by throwing Exception with a message. The
 * expected order is AbrirMovimento, then supplies, withdrawals and sales against the movement,
 * then TotalizarMovimento to rebuild the figures, and last FecharMovimento with the checked
 * titles. Only the CaixaPorOperador register type is handled; any other type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using PDV.Data.Core;
using PDV.Data.Domain;
using PDV.Data.Domain.Dto;
using PDV.Data.Enums;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Data.Services;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Domain.Request;
using PDV.Domain.Result;
using PDV.Domain.Vendas;
using SangriaSuprimento = PDV.Domain.Financeiro.SangriaSuprimento;

namespace PDV.Data.Controllers
{
    public class FinanceiroController
    {
        #region Private Variables

        /// <summary>
        /// Each controller instance creates its own repositories and service through these
        /// initializers, and nothing is shared between instances.
        /// </summary>
        private readonly SangriaSuprimentoRepository _repositorySangriaSuprimento = new SangriaSuprimentoRepository();
        private readonly VendaRepository _vendaRepository = new VendaRepository();
        private readonly VendaPagRepository _vendaPagRepository = new VendaPagRepository();
        private readonly MovimentoRepository _movimentoRepository = new MovimentoRepository();
        private readonly MovimentoTituloRepository _movimentoTituloRepository = new MovimentoTituloRepository();
        private readonly TituloRepository _tituloRepository = new TituloRepository();

        private readonly PessoaService _pessoaService = new PessoaService();

        #endregion

        #region Constructor

        #endregion

        #region Public Method

        public PDVPessoaValidarLimiteCreditoResultDto ValidarLimiteCredito(
            PessoaValidarLimiteCreditoPDVRequestDto request)
        {
            // The service result is unwrapped. On success its Data is returned; otherwise its
            // Error text becomes the message of a thrown Exception, so callers never receive a
            // failed result object.
            var result = _pessoaService.ValidarLimiteCredito(request);
            if (result.Success)
            {
                return result.Data;
            }
            else
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Consulta primeiro se existe um movimento terminal do operador aberto ex. operador caixa abriu o movimento, 
        /// se não ele consulta se existe movimento aberto a conta-corrente do operador.
        /// </summary>
        /// <returns></returns>
        public Movimento GetMovimentoOperador()
        {
            // The operator must have a default account. The lookup then filters only by operator
            // id and that account, and leaves company and movement date unset in the request.
            if (string.IsNullOrEmpty(AppInfo.Operador.ContaCorrentePadraoId))
                throw new Exception("Conta corrente padrão do operador não informada");

            return VerificarMovimentoAberto(new VerificarMovimentoAbertoRequest
            {
                OperadorId =AppInfo.Operador.Id,
                ContaCorrenteId = AppInfo.Operador.ContaCorrentePadraoId
            });
        }

        /// <summary>
        /// Abre o movimento financeiro irá gerar entrada do valor de abertura na conta-corrente do caixa
        /// </summary>
        /// <param name="request"></param>
        public AbrirMovimentoResultDto AbrirMovimento(AbrirMovimentoRequest request)
        {
            var result = new AbrirMovimentoResultDto();
            // Request fields are checked first, then the two ConfiguracaoGestor settings. The
            // opening title id is required here because TotalizarMovimento later needs it to find
            // the title that receives the opening amount.
            if (string.IsNullOrEmpty(request.ContaCorrenteId))
                throw new Exception("Nenhuma conta-corrente informada.");
            if (string.IsNullOrEmpty(request.EmpresaId))
                throw new Exception("Nenhuma empresa informada.");
            if (string.IsNullOrEmpty(AppInfo.ConfiguracaoGestor.ContaCorrentePadraoId))
                throw new Exception("Conta corrente padrão não informada nas configurações.");
            if (!AppInfo.ConfiguracaoGestor.TituloAberturaCaixaPadraoId.HasValue)
                throw new Exception("Titulo padrão de abertura de caixa não informado nas configurações.");

            // At most one open movement may exist for the same account, company, date and
            // operator. Finding one aborts the call before any transaction is started.
            var movimento = _movimentoRepository.GetMovimentoAberto(new VerificarMovimentoAbertoRequest
            {
                ContaCorrenteId = request.ContaCorrenteId,
                EmpresaId = request.EmpresaId,
                DataMovimento = request.DataMovimento,
                OperadorId = request.OperadorId,
            });
            if (movimento != null)
                throw new Exception("Já existe movimento em aberto para a conta-corrente informada.");


            var conexao = Conexao.GetConexaoMov();
            using (var trans = conexao.BeginTransaction())
            {
                var mov = new Movimento
                {
                    OperadorId = request.OperadorId,
                    OperadorNome = request.OperadorNome,
                    ValorAbertura = request.ValorAbertura,
                    Situacao = SituacaoMovimentoPDV.Aberto,
                    EmpresaId = request.EmpresaId,
                    ContaCorrenteId = request.ContaCorrenteId,
                    TerminalId = AppInfo.Terminal.Id,
                    TerminalDescricao = AppInfo.Terminal.Descricao,
                };
                // Only the CaixaPorOperador register type is supported; any other type throws inside the
                // transaction, which is then disposed without commit.
                if (AppInfo.ConfiguracaoGestor.TipoCaixa == TipoCaixaPDV.CaixaPorOperador)
                {
                    // DataAbertura keeps only the date part, while HoraAbertura is a text time
                    // formatted by the current culture, such as 14:05.
                    mov.DataAbertura = DateTime.Today;
                    mov.HoraAbertura = DateTime.Now.ToShortTimeString();
                }
                else
                    throw new Exception("Tipo de caixa não implementado.");

                _movimentoRepository.CreateMovimento(mov);

                trans.Commit();
                // The returned result holds the same Movimento object that was passed to
                // CreateMovimento.
                result.Movimento = mov;
                return result;
            }
        }

        /// <summary>
        /// Fecha o movimento financeiro
        /// </summary>
        /// <param name="movimentoId"></param>
        public void FecharMovimento(string movimentoId, List<MovimentoTitulo> listaTitulos)
        {
            // The movement must exist and must not be closed, and the title list must be non-null.
            // An empty list is accepted and simply updates no titles.
            var movimento = _movimentoRepository.Get(movimentoId);

            if (movimento == null)
                throw new Exception("Movimento não informado.");

            if (movimento.Situacao == SituacaoMovimentoPDV.Fechado)
                throw new Exception("Movimento já finalizado.");

            if (listaTitulos == null)
                throw new Exception("Lista de conferência não informada.");

            // Each conference title is saved exactly as the caller supplied it. No totals are
            // recalculated here; the figures come from the caller's list and from earlier
            // TotalizarMovimento runs.
            foreach (var item in listaTitulos)
            {
                _movimentoTituloRepository.Update(item);
            }

            // Closing stamps today's date and a culture-formatted time and then sets Fechado, so a
            // second call with the same id fails the check above.
            movimento.DataFechamento = DateTime.Today;
            movimento.HoraFechamento = DateTime.Now.ToShortTimeString();
            movimento.Situacao = SituacaoMovimentoPDV.Fechado;
            _movimentoRepository.Update(movimento);
        }

        /// <summary>
        /// Verifica se existe movimento aberto para uma determinada conta-corrente e terminal, retornando o movimento aberto
        /// </summary>
        /// <param name="request"></param>
        public Movimento VerificarMovimentoAberto(VerificarMovimentoAbertoRequest request)
        {
            // Only a null account id is rejected; an empty string is passed on to the repository,
            // unlike the IsNullOrEmpty checks elsewhere. When no movement is open, the result is
            // null rather than an exception.
            if (request.ContaCorrenteId == null)
                throw new Exception("Conta corrente não informada.");

            if (AppInfo.ConfiguracaoGestor.TipoCaixa == TipoCaixaPDV.CaixaPorOperador)
            {
                var movimento = _movimentoRepository.GetMovimentoAberto(request);

                if (movimento == null)
                    return null;

                return movimento;
            }
            else
                throw new Exception("Tipo de caixa não implemenado.");
        }

        /// <summary>
        /// Recalculo do movimento, atualiza totais de entradas, saídas e saldos.
        /// Cria movimentos dos títulos que não existem no movimento mas existem no gestor.
        /// </summary>
        /// <param name="movimentoId"></param>
        /// <returns></returns>
        public Movimento TotalizarMovimento(string movimentoId)
        {
            // A missing movement throws before any transaction is opened. The totals zeroed here
            // are all overwritten from the recalculated lists before the movement is saved.
            var movimento = _movimentoRepository.Get(movimentoId);
            if (movimento == null)
                throw new Exception("Movimento não encontrado.");

            movimento.TotalVenda = 0;
            movimento.TotalSangria = 0;
            movimento.TotalSuprimento = 0;
            movimento.Saldo = 0;

            // The first pass runs over every title known locally, so each title gets one
            // MovimentoTitulo row for this movement. A missing row is created, and an existing row
            // has all its values reset to zero. Because of the reset, running the recalculation
            // twice gives the same figures instead of adding sales and supplies again. Two rows
            // for the same title abort the whole recalculation.
            var listaTitulos = _tituloRepository.GetAllTitulos();
            var conexao = Conexao.GetConexaoMov();
            using (var trans = conexao.BeginTransaction())
            {
                foreach (var item in listaTitulos)
                {
                    var titulos = _movimentoTituloRepository.GetMovimentoTitulos(movimentoId, item.Id);
                    if (titulos.Count() > 1)
                        throw new Exception("Mais de um movimento título encontrado.");

                    var movimentoTitulo = titulos.FirstOrDefault();
                    if (movimentoTitulo == null)
                    {
                        _movimentoTituloRepository.Create(new MovimentoTitulo
                        {
                            MovimentoId = movimento.Id,
                            TituloId = item.Id,
                            TituloDescricao = item.Descricao,
                            TituloTipoTitulo = item.TipoTitulo,
                            TituloTipoRecebimento = item.TipoRecebimento,
                            TituloCodigoInterno = item.CodigoInterno
                        });
                    }
                    else
                    {
                        movimentoTitulo.ValorSaida = 0;
                        movimentoTitulo.ValorEntrada = 0;
                        movimentoTitulo.ValorConferencia = 0;
                        movimentoTitulo.ValorDiferenca = 0;
                        movimentoTitulo.Saldo = 0;

                        _movimentoTituloRepository.Update(movimentoTitulo);

                    }
                }

                // The rows are read again after the first pass, so the ones just created are part
                // of the list that is accumulated, saved and summed below.
                var listaMovimentoTitulos = _movimentoTituloRepository.GetMovimentoTitulos(movimento.Id, null);
                if (AppInfo.ConfiguracaoGestor.TituloAberturaCaixaPadraoId == null)
                    throw new Exception("Título padrão de abertura de caixa não configurado no gestor");

                // The opening title is the row whose internal code equals the configured opening
                // title id and which is cash paid up front. It receives the opening amount and the
                // supplies as entries, and the withdrawals as exits.
                var movimentoTituloAbertura = listaMovimentoTitulos.FirstOrDefault(x => x.TituloCodigoInterno == AppInfo.ConfiguracaoGestor.TituloAberturaCaixaPadraoId &&
                                                                                        x.TituloTipoRecebimento == TipoRecebimentoPDV.AVista &&
                                                                                        x.TituloTipoTitulo == TipoTituloPDV.Dinheiro);

                if (movimentoTituloAbertura == null)
                    throw new Exception("Nenhum título padrão dinheiro àvista encontrado para o título padrão de abertura de caixa das configurações");

                var listaSuprimento = _repositorySangriaSuprimento.GetAllSuprimentoSangria(movimento.Id, TipoTransferenciaPDV.Suprimento);
                // Example: an opening of 100 with supplies of 50 and 30 and one withdrawal of 40
                // gives ValorEntrada 180 and ValorSaida 40 on the opening title, before any sales.
                // A zero or negative opening amount adds nothing.
                movimentoTituloAbertura.ValorEntrada += listaSuprimento.Sum(x => x.Valor);

                if (movimento.ValorAbertura > 0)
                    movimentoTituloAbertura.ValorEntrada += movimento.ValorAbertura;

                var listaSangria = _repositorySangriaSuprimento.GetAllSuprimentoSangria(movimento.Id, TipoTransferenciaPDV.Sangria);
                movimentoTituloAbertura.ValorSaida += listaSangria.Sum(x => x.Valor);

                // Only invoiced (Faturado) sales of this movement count toward the title entries,
                // the totals and the sale count.
                var listaVendas = _vendaRepository.GetAll(new GetAllVendaRequest
                {
                    MovimentoId = movimento.Id,
                    SituacaoVenda = SituacaoVendaPDV.Faturado
                });

                foreach (var venda in listaVendas)
                {
                    var listaPagamentos = _vendaPagRepository.GetAllPagamentosByVendaId(venda.Id);
                    foreach (var item in listaPagamentos)
                    {
                        // Each payment's ValorPago is added to the entry of the movement row for
                        // its title, so cash payments on the opening title land in the same row as
                        // the opening amount. A payment whose title or row cannot be found throws,
                        // and the transaction is disposed without commit.
                        var titulo = _tituloRepository.GetById(item.TituloId);

                        if (titulo == null)
                            throw new Exception("Título da venda não encontrada");

                        var movimentoTituloVenda = listaMovimentoTitulos.Where(x => x.TituloId == titulo.Id).FirstOrDefault();
                        if (movimentoTituloVenda == null)
                            throw new Exception("Movimento título não encontrado.");

                        movimentoTituloVenda.ValorEntrada += item.ValorPago;
                    }
                }

                foreach (var item in listaMovimentoTitulos)
                {
                    // Each row's balance is its entries minus its exits; in the example above the
                    // opening row ends at 140 plus its cash sales.
                    item.Saldo = item.ValorEntrada - item.ValorSaida;

                    _movimentoTituloRepository
                        .Update(item);
                }

                // The movement balance is the sum of the row balances, while TotalVenda comes from
                // the sales' ValorLiquido rather than from their payments, so the two figures are
                // taken from different fields.
                movimento.Saldo = listaMovimentoTitulos.Sum(x => x.Saldo);
                movimento.TotalVenda = listaVendas.Sum(x => x.ValorLiquido);
                movimento.TotalSangria = listaSangria.Sum(x => x.Valor);
                movimento.TotalSuprimento = listaSuprimento.Sum(x => x.Valor);
                movimento.QtdeVenda = listaVendas.Count();
                movimento.QtdeSuprimento = listaSuprimento.Count();
                movimento.QtdeSangria = listaSangria.Count();

                _movimentoRepository.Update(movimento);

                // The commit comes only after every row and the movement are updated; an exception
                // anywhere above disposes the transaction without commit.
                trans.Commit();

                return movimento;
            }
        }

        /// <summary>
        /// Consulta um movimento pelo Id
        /// </summary>
        /// <param name="id">Id do movimento desejado</param>
        /// <returns></returns>
        public Movimento GetMovimentoById(string id)
        {
            return _movimentoRepository.Get(id);
        }

        public Movimento GetMovimentoAberto()
        {
            // Looks up movements whose situation is Aberto, with no other filter set. No match
            // returns null, exactly one match is returned, and more than one throws
            // ApplicationException.
            Movimento movimentoAberto = null;

            var listaMovimentoAberto = _movimentoRepository.GetListaMovimento(new GetAllMovimentoRequest
            {
                Situacao = SituacaoMovimento.Aberto
            });

            if (listaMovimentoAberto != null && listaMovimentoAberto.Any())
            {
                if (listaMovimentoAberto.Count > 1)
                    throw new ApplicationException("Mais de um movimento foram encontrados abertos neste terminal");

                movimentoAberto = listaMovimentoAberto?
                    .FirstOrDefault();
            }

            return movimentoAberto;
        }

        #endregion Public Method

        #region Private Methods

        /// <summary>
        /// Registra um suprimento ou sangria
        /// </summary>
        /// <param name="transf"></param>
        /// <param name="tipo"></param>
        public void RegistrarSuprimentoSangria(SangriaSuprimento transf, TipoTransferenciaPDV tipo)
        {
            // The operator must have a default account before anything is registered. The type
            // then chooses RegistrarSuprimento or RegistrarSangria, and any other type throws.
            if (string.IsNullOrEmpty(AppInfo.Operador.ContaCorrentePadraoId))
                throw new Exception("Conta corrente padrão do operador não informada");

            if (tipo == TipoTransferenciaPDV.Suprimento)
                _repositorySangriaSuprimento.RegistrarSuprimento(transf);
            else if (tipo == TipoTransferenciaPDV.Sangria)
                _repositorySangriaSuprimento.RegistrarSangria(transf);
            else
                throw new Exception("Tipo de transferencia não implementado.");
        }

        #endregion Private Methods
    }
}
