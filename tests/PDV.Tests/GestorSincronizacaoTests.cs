/*
 * Checks that SincronizacaoController, AtualizacaoPendenteController and PermissaoTokenService
 * send locally stored sales, movements, sangrias, suprimentos and permission tokens to the Gestor
 * test server, and write each record's sync status back to the database. Helper methods create the
 * records through the repositories, and the tests then call the sync methods. The rows reread from
 * the database are compared with what the server keeps in its Armazem collections. Failure cases
 * stop the server or block a route, to show that errors are saved on the record as Erro and that
 * records in Erro are sent again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using PDV.Data.Controllers;
using PDV.Data.Core;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Data.Services;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Domain.Sistema;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// F2 envio de vendas, movimentos, sangrias e suprimentos; D2 envio dos tokens de permissão.
    /// </summary>
    [Collection("Banco")]
    public class GestorSincronizacaoTests : BancoTeste
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these controllers and repositories are
        /// fresh every time.
        /// </summary>
        private readonly SincronizacaoController _sinc = new SincronizacaoController();
        private readonly VendaRepository _vendas = new VendaRepository();
        private readonly SangriaSuprimentoRepository _transferencias = new SangriaSuprimentoRepository();
        private readonly MovimentoRepository _movimentos = new MovimentoRepository();

        private Movimento NovoMovimento(SituacaoMovimentoPDV situacao = SituacaoMovimentoPDV.Fechado)
        {
            // Reads the operator and company from the static AppInfo, which must already be set.
            // The Id is not set here, and callers read mov.Id afterwards, so CreateMovimento is
            // expected to fill it.
            var mov = new Movimento { OperadorId = AppInfo.Operador.Id, OperadorNome = AppInfo.Operador.Nome, EmpresaId = AppInfo.Empresa.Id, DataAbertura = DateTime.Today, HoraAbertura = "08:00", ValorAbertura = 100, Situacao = situacao };
            _movimentos.CreateMovimento(mov);
            return mov;
        }

        private Venda NovaVenda(string movimentoId, decimal valor = 10, SituacaoSincronizacaoPDV situacao = SituacaoSincronizacaoPDV.NaoSincronizado)
        {
            // One item and one payment of the same value are saved with the sale, so a synced
            // payload has exactly one item and a ValorPago equal to valor (25 gives 25.00). The
            // sale Id is read after Create, which must assign it.
            var venda = new Venda { MovimentoId = movimentoId, EmpresaId = AppInfo.Empresa.Id, OperadorId = AppInfo.Operador.Id, DataVenda = DateTime.Today, HoraVenda = "09:00",
                ValorBruto = valor, ValorLiquido = valor, ValorPago = valor, Situacao = SituacaoVendaPDV.Faturado, SincronizacaoSituacao = situacao };
            _vendas.Create(venda);
            new VendaItemRepository().RegistrarItem(new VendaItem { Id = Guid.NewGuid().ToString(), CodigoVenda = venda.Id, CodigoProduto = "P1", Sequencia = 1, Quantidade = 1, Descricao = "Produto", ValorUnitario = valor, ValorBruto = valor, ValorLiquido = valor });
            new VendaPagRepository().Create(new VendaPag { VendaId = venda.Id, Sequencia = 1, ValorPago = valor, ValorInformado = valor });
            return venda;
        }

        private T NovaTransferencia<T>(string movimentoId, decimal valor) where T : SangriaSuprimento, new()
        {
            var t = new T { Id = Guid.NewGuid().ToString(), MovimentoId = movimentoId, EmpresaId = AppInfo.Empresa.Id, OperadorId = AppInfo.Operador.Id, Data = DateTime.Today, Hora = "10:00", Valor = valor };
            // Both kinds share one repository, and the runtime type picks the register method.
            if (t is Sangria) _transferencias.RegistrarSangria(t); else _transferencias.RegistrarSuprimento(t);
            return t;
        }

        /// <summary>
        /// Rereads the sale from the database, so the assertions see the persisted status and not
        /// the in-memory object.
        /// </summary>
        private Venda VendaDoBanco(string id) => _vendas.GetAll(new GetAllVendaRequest()).Single(v => v.Id == id);

        [Fact]
        public void SincronizarVendaEnviaItensEPagamentosEGuardaASituacao()
        {
            using var gestor = new GestorTeste();
            var venda = NovaVenda(NovoMovimento().Id, 25);

            _sinc.SincronizarVenda(venda);

            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, VendaDoBanco(venda.Id).SincronizacaoSituacao);
            // The server's copy is inspected as JSON: one entry in VendaItens, and the payment
            // value under VendaPagamentos.
            var guardada = gestor.Armazem.Colecao("vendas")[venda.Id];
            Assert.Single(guardada["VendaItens"].AsArray());
            Assert.Equal(25m, (decimal)guardada["VendaPagamentos"][0]["ValorPago"]);
        }

        [Fact]
        public void SincronizarVendasPendentesEnviaEmLotesAsNaoSincronizadasEComErroEPulaAsSincronizadas()
        {
            using var gestor = new GestorTeste();
            var mov = NovoMovimento();
            // Eleven sales not yet synced plus one in Erro make twelve pending. A thirteenth sale,
            // already Sincronizado, must be skipped.
            var pendentes = Enumerable.Range(0, 11).Select(_ => NovaVenda(mov.Id)).Append(NovaVenda(mov.Id, situacao: SituacaoSincronizacaoPDV.Erro)).ToList();
            var sincronizada = NovaVenda(mov.Id, situacao: SituacaoSincronizacaoPDV.Sincronizado);

            _sinc.SincronizarVendasPendentes(mov.Id);

            // The server's vendas keys must equal exactly the twelve pending ids, so the synced
            // sale was never sent; vendasgestor holds one entry per sent sale.
            Assert.Equal(pendentes.Select(v => v.Id).OrderBy(x => x), gestor.Armazem.Colecao("vendas").Keys.OrderBy(x => x));
            Assert.Equal(12, gestor.Armazem.Colecao("vendasgestor").Count);
            Assert.All(pendentes, v => Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, VendaDoBanco(v.Id).SincronizacaoSituacao));
            Assert.Empty(_sinc.BuscarVendasPendentes());
            // Returns false for a sale the server never received, even though the local row says
            // Sincronizado.
            Assert.False(_sinc.SincronizarVendaGestor(new List<string> { sincronizada.Id }));
        }

        [Fact]
        public void CabecalhoNaoConfirmadoPeloGestorDeixaAsVendasEmErro()
        {
            // O gestor recebe as vendas, mas a rota dos cabeçalhos está fora do ar.
            using var gestor = new GestorTeste(preparar: app => app.Use(async (ctx, proximo) =>
            {
                // Requests whose path ends with the header route get 503 without reaching the
                // server's handler; every other request passes on through proximo.
                if (ctx.Request.Path.Value.EndsWith("sincronizarvendagestor")) ctx.Response.StatusCode = 503; else await proximo();
            }));
            var mov = NovoMovimento();
            var venda = NovaVenda(mov.Id);

            _sinc.SincronizarVendasPendentes(mov.Id);

            // The sale body reached the server, but the failed confirmation leaves the local row
            // in Erro, and the sale is still listed as pending.
            Assert.True(gestor.Armazem.Colecao("vendas").ContainsKey(venda.Id));
            Assert.Equal(SituacaoSincronizacaoPDV.Erro, VendaDoBanco(venda.Id).SincronizacaoSituacao);
            Assert.Single(_sinc.BuscarVendasPendentes());
        }

        [Fact]
        public void SincronizarSangriaESuprimentoGuardamNoGestorEMarcamOsRegistros()
        {
            using var gestor = new GestorTeste();
            var mov = NovoMovimento();
            var sangria = NovaTransferencia<Sangria>(mov.Id, 30);
            var suprimento = NovaTransferencia<Suprimento>(mov.Id, 50);

            _sinc.SincronizarSangria(sangria);
            _sinc.SincronizarSuprimento(suprimento);

            Assert.Equal(30m, (decimal)gestor.Armazem.Colecao("sangrias")[sangria.Id]["Valor"]);
            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _transferencias.GetSangriaById(sangria.Id).SincronizacaoSituacao);
            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _transferencias.GetSuprimentoById(suprimento.Id).SincronizacaoSituacao);
            // The per-kind check returns true for each record the server holds. It returns false
            // when a sangria id is looked up as a suprimento, since each kind is kept in its own
            // collection.
            Assert.True(_sinc.SincronizarSangriaAPIGestor(sangria.Id));
            Assert.True(_sinc.SincronizarSuprimentoAPIGestor(suprimento.Id));
            Assert.False(_sinc.SincronizarSuprimentoAPIGestor(sangria.Id));
        }

        [Fact]
        public void ErroDoGestorChegaAoSincronizacaoErroDoRegistro()
        {
            using var gestor = new GestorTeste();
            // A value of 0 is sent so that the server rejects it.
            var sangria = NovaTransferencia<Sangria>(NovoMovimento().Id, 0);

            _sinc.SincronizarSangria(sangria);

            var salva = _transferencias.GetSangriaById(sangria.Id);
            Assert.Equal(SituacaoSincronizacaoPDV.Erro, salva.SincronizacaoSituacao);
            // The server's message, with the collection name and id it adds, is saved unchanged in
            // SincronizacaoErro, and nothing is stored on the server.
            Assert.Equal($"Valor deve ser maior que zero (sangrias, id {sangria.Id})", salva.SincronizacaoErro);
            Assert.Empty(gestor.Armazem.Colecao("sangrias"));
        }

        [Fact]
        public void SincronizarSuprimentosSangriasPendentesEnviaAsListas()
        {
            using var gestor = new GestorTeste();
            var mov = NovoMovimento();
            var sangria = NovaTransferencia<Sangria>(mov.Id, 30);
            var suprimento = NovaTransferencia<Suprimento>(mov.Id, 50);

            // Sends both pending lists in one call; afterwards neither pending query returns
            // anything.
            _sinc.SincronizarSuprimentosSangriasPendentes();

            Assert.True(gestor.Armazem.Colecao("sangrias").ContainsKey(sangria.Id));
            Assert.True(gestor.Armazem.Colecao("suprimentos").ContainsKey(suprimento.Id));
            Assert.Empty(_sinc.BuscarSangriasPendentes());
            Assert.Empty(_sinc.BuscarSuprimentosPendentes());
        }

        [Fact]
        public void SuprimentoPendenteSemSangriaPendenteVaiAoGestor()
        {
            using var gestor = new GestorTeste();
            // Only a suprimento is pending, so an empty sangria list must not stop the suprimento
            // from being sent.
            var suprimento = NovaTransferencia<Suprimento>(NovoMovimento().Id, 20);

            _sinc.SincronizarSuprimentosSangriasPendentes();

            Assert.True(gestor.Armazem.Colecao("suprimentos").ContainsKey(suprimento.Id));
            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _transferencias.GetSuprimentoById(suprimento.Id).SincronizacaoSituacao);
        }

        [Fact]
        public void AberturaEFechamentoDoMovimentoVaoAoGestor()
        {
            using var gestor = new GestorTeste();
            var mov = NovoMovimento(SituacaoMovimentoPDV.Aberto);

            // The opening sync returns the movement with its opening status set.
            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _sinc.SincronizarAberturaMovimento(mov).SincronizacaoSituacaoAbertura);
            mov.Situacao = SituacaoMovimentoPDV.Fechado;
            mov.DataFechamento = DateTime.Today;
            // SincronizarFechamentoMovimento takes only the id, so the local Update must come
            // first for the server to receive Situacao Fechado.
            _movimentos.Update(mov);
            _sinc.SincronizarFechamentoMovimento(mov.Id);

            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _movimentos.Get(mov.Id).SincronizacaoSituacaoFechamento);
            // The server holds a single movement entry after both calls, so the closing replaced
            // the opening.
            Assert.Equal((int)SituacaoMovimentoPDV.Fechado, (int)gestor.Armazem.Colecao("movimentos").Single().Value["Movimento"]["Situacao"]);
            Assert.True(_sinc.SincronizarMovimentoAPIGestor(mov.Id));
            Assert.False(_sinc.SincronizarMovimentoAPIGestor("nunca-enviado"));
        }

        [Fact]
        public void FechamentoComOGestorForaDoArGuardaOErroERelanca()
        {
            // The server is stopped right away, so the closing call cannot reach it.
            var gestor = new GestorTeste();
            var mov = NovoMovimento();
            gestor.Dispose();

            // ThrowsAny accepts any exception type, derived ones included. The exception still
            // propagates after its message is saved in SincronizacaoErroFechamento.
            var ex = Assert.ThrowsAny<Exception>(() => _sinc.SincronizarFechamentoMovimento(mov.Id));

            Assert.Equal(SituacaoSincronizacaoPDV.Erro, _movimentos.Get(mov.Id).SincronizacaoSituacaoFechamento);
            Assert.Equal(ex.Message, _movimentos.Get(mov.Id).SincronizacaoErroFechamento);
        }

        [Fact]
        public void AtualizarItensPendentesGuardaAsSituacoes()
        {
            // No server is started, because this test only writes statuses to the database.
            var mov = NovoMovimento();
            var venda = NovaVenda(mov.Id);
            var sangria = NovaTransferencia<Sangria>(mov.Id, 5);
            // The chained assignment marks the sale, the sangria and the movement closing as
            // Sincronizado in memory. The sangria also carries an error text, to show that it is
            // saved as given.
            venda.SincronizacaoSituacao = sangria.SincronizacaoSituacao = mov.SincronizacaoSituacaoFechamento = SituacaoSincronizacaoPDV.Sincronizado;
            sangria.SincronizacaoErro = "x";

            // The queue mixes three record types. Each one is persisted according to its type and
            // flagged ItemPendenteSincronizado.
            new AtualizacaoPendenteController().AtualizarItensPendentes(new ConcurrentQueue<object>(new object[] { venda, sangria, mov }));

            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, VendaDoBanco(venda.Id).SincronizacaoSituacao);
            Assert.Equal("x", _transferencias.GetSangriaById(sangria.Id).SincronizacaoErro);
            Assert.Equal(SituacaoSincronizacaoPDV.Sincronizado, _movimentos.Get(mov.Id).SincronizacaoSituacaoFechamento);
            Assert.True(venda.ItemPendenteSincronizado && sangria.ItemPendenteSincronizado && mov.ItemPendenteSincronizado);
        }

        [Fact]
        public void PermissaoTokenServiceEnviaOsTokensListados()
        {
            using var gestor = new GestorTeste();
            var repositorio = new PermissaoTokenRepository();
            var token = new PermissaoToken { Id = Guid.NewGuid().ToString(), Tipo = "Venda", Objeto = "Desconto", Data = DateTime.Today, Hora = "11:00", UsuarioSolicitanteId = AppInfo.Operador.Id, UsuarioAutorizacaoId = "U2" };
            repositorio.RegistrarPermissaoToken(token);
            var service = new PermissaoTokenService();

            // Both NaoSincronizado and Erro tokens are selected, matching the statuses treated as
            // pending elsewhere in these tests.
            var lista = repositorio.GetAllPermissaoTokenSincronizacao(new List<SituacaoSincronizacaoPDV> { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro });
            Assert.True(service.SincronizarListaPermissaoToken(lista).Data);

            Assert.Equal("Desconto", (string)gestor.Armazem.Colecao("permissoestoken")[token.Id]["Objeto"]);
            // The confirmation call asks about the token by its Guid and returns true once the
            // server holds it.
            Assert.True(service.SincronizarPermissaoTokenGestor(new PDV.Domain.Request.SincronizarRegistroPDVRequestDto { ListaGuid = new List<string> { token.Id } }).Data);
        }
    }
}
