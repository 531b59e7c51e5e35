/*
 * Exercises TefOperacaoRepository, which records each TEF operation from its start through its
 * state changes. Iniciar writes an operation of 35 for operator U1. AtualizarEstado changes the
 * state and attaches NSU, authorization, network and finalization data. Lookups by NSU and for
 * pending operations read the rows back, and MarcarResolvidas closes pending operations in bulk.
 */
using System.Linq;
using System.Threading;
using PDV.Data.Repository;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class TefOperacaoTests : BancoTeste
    {
        private readonly TefOperacaoRepository _repo = new TefOperacaoRepository();

        private TefOperacao Iniciar(string opId, string vendaId, string tipo = TefOperacaoTipo.Pagamento)
        {
            // PagamentoId is "P" plus the operation id, so each started operation has its own
            // payment id.
            var op = new TefOperacao { OpId = opId, VendaId = vendaId, PagamentoId = "P" + opId, Tipo = tipo, Valor = 35, OperadorId = "U1" };
            _repo.RegistrarInicio(op);
            Thread.Sleep(5); // data_inicio tem milissegundos: a ordem das operações fica certa
            return op;
        }

        [Fact]
        public void RegistroDaOperacaoTefDoInicioAoFim()
        {
            Iniciar("1", "V1");
            _repo.AtualizarEstado("1", TefOperacaoEstado.Aprovada, "aprovada", nsu: "123", autorizacao: "A1", rede: "REDE", finalizacao: "F1");
            // The Aprovada state leaves DataFim null; DataFim is filled only once the operation
            // reaches Confirmada.
            Assert.Null(_repo.ObterPorNsu("123").DataFim);
            _repo.AtualizarEstado("1", TefOperacaoEstado.Confirmada);

            var op = _repo.ObterPorNsu("123");
            // The Confirmada call passed no detail or codes, yet the values from the approval call
            // remain, so omitted arguments do not clear earlier data.
            Assert.Equal((TefOperacaoEstado.Confirmada, "aprovada", "A1", "REDE", "F1", 35m), (op.Estado, op.Detalhe, op.Autorizacao, op.Rede, op.Finalizacao, op.Valor));
            Assert.NotNull(op.DataFim);
            // A confirmed operation no longer counts as pending for its sale.
            Assert.Empty(_repo.ObterPendenciasDaVenda("V1"));
        }

        [Fact]
        public void PendenciasSaoResolvidasEONsuMaisNovoVence()
        {
            Iniciar("1", "V1");
            Iniciar("2", "V1");
            Iniciar("3", "V2");
            // Negada takes op 2 out of the pending list, while Timeout keeps op 3 in it.
            _repo.AtualizarEstado("2", TefOperacaoEstado.Negada, nsu: "556");
            _repo.AtualizarEstado("3", TefOperacaoEstado.Timeout, nsu: "555");
            Iniciar("4", "V2", TefOperacaoTipo.Estorno);
            _repo.AtualizarEstado("4", TefOperacaoEstado.EstornoPendente, nsu: "555");

            Assert.Equal("1", Assert.Single(_repo.ObterPendenciasDaVenda("V1")).OpId);
            // The pending list spans all sales in start order, which is why Iniciar sleeps between
            // inserts.
            Assert.Equal(new[] { "1", "3", "4" }, _repo.ObterPendencias().Select(o => o.OpId));
            // NSU 555 is shared by the timed-out payment and its estorno. The lookup without a
            // type returns op 3, and filtering by Estorno returns op 4.
            Assert.Equal("3", _repo.ObterPorNsu("555").OpId);
            Assert.Equal("4", _repo.ObterPorNsu("555", TefOperacaoTipo.Estorno).OpId);
            // A blank NSU returns null instead of matching any row.
            Assert.Null(_repo.ObterPorNsu(" "));

            // Op 2 is passed in but is asserted Negada afterwards, so only pending operations are
            // switched to Resolvida and given the detail.
            _repo.MarcarResolvidas(new[] { "1", "2", "3" }, "venda gravada");

            Assert.Equal("4", Assert.Single(_repo.ObterPendencias()).OpId);
            Assert.Equal((TefOperacaoEstado.Resolvida, "venda gravada"), (_repo.ObterPorNsu("555").Estado, _repo.ObterPorNsu("555").Detalhe));
            Assert.Equal(TefOperacaoEstado.Negada, _repo.ObterPorNsu("556").Estado);
        }
    }
}
