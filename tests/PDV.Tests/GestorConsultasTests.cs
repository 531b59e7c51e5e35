/*
 * Calls controller and service methods that query the Gestor test server, whose answers come from
 * its stored data. The tests check both the mapped results and the errors relayed from the server.
 * Each test starts its own server through GestorTeste and disposes it at the end.
 */
using System;
using System.Linq;
using PDV.Data.Controllers;
using PDV.Data.Services;
using PDV.Domain.Request;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// B5 limite de crédito e F3 consultas ao Gestor (stand-in, dados de stubs/Gestor/dados.json).
    /// </summary>
    [Collection("Banco")]
    public class GestorConsultasTests
    {
        [Fact]
        public void ValidarLimiteCreditoLiberaAteOLimiteMenosOSaldoEmAberto()
        {
            using var gestor = new GestorTeste();

            // A use of 600 for C1 is released, and the observation reports 600 as available.
            var result = new FinanceiroController().ValidarLimiteCredito(
                new PessoaValidarLimiteCreditoPDVRequestDto { PessoaCodigoGeral = "C1", ValorUtilizar = 600 });

            Assert.True(result.Liberado);
            Assert.Contains("Disponível: 600", result.Observacao);
        }

        [Fact]
        public void ValidarLimiteCreditoDeClienteDesconhecidoTrazOErroDoGestor()
        {
            using var gestor = new GestorTeste();

            // The server's not-found message is rethrown as a plain Exception with the same text.
            var ex = Assert.Throws<Exception>(() => new FinanceiroController().ValidarLimiteCredito(
                new PessoaValidarLimiteCreditoPDVRequestDto { PessoaCodigoGeral = "C9", ValorUtilizar = 1 }));
            Assert.Equal("Cliente C9 não encontrado no Gestor", ex.Message);
        }

        [Fact]
        public void BuscarProdutoTrazOEstoqueDoGestor()
        {
            using var gestor = new GestorTeste();

            var result = new ProdutoService().BuscarProduto(2);

            // Success is true and Data carries stock 3.75. An unknown code 9 throws with the
            // server's message instead of returning a failed result.
            Assert.True(result.Success);
            Assert.Equal(3.75m, result.Data.Estoque);
            Assert.Equal("Produto 9 não encontrado no Gestor", Assert.Throws<Exception>(() => new ProdutoService().BuscarProduto(9)).Message);
        }

        [Fact]
        public void BuscarValesDisponiveisFiltraClienteEmpresaENumero()
        {
            using var gestor = new GestorTeste();
            var service = new ValeCreditoService();

            // With no company, both of C1's vales are listed in this order. Filtering by E1 leaves
            // one, with balance 50. Adding number VC-0002 to the E1 filter gives an empty list
            // rather than an error. A blank client id throws ArgumentException.
            Assert.Equal(new[] { "VC-0001", "VC-0002" }, service.BuscarValesDisponiveis("C1", null).Data.Select(v => v.Numero));
            Assert.Equal(50m, service.BuscarValesDisponiveis("C1", "E1").Data.Single().Saldo);
            Assert.Empty(service.BuscarValesDisponiveis("C1", "E1", "VC-0002").Data);
            Assert.Throws<ArgumentException>(() => service.BuscarValesDisponiveis(" ", "E1"));
        }
    }
}
