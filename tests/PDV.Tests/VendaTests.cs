/*
 * Covers the sale flow through VendaController and the sale repositories on the shared database.
 * NovaVenda saves a sale under movement M1, NovoItem copies a product's fiscal data into a
 * one-unit item, and Gravada reads the sale back so that assertions see stored values. The C1 to
 * C5 tests walk through items, payments, the customer, finalization with prorating and change, and
 * fiscal-note data; the last test checks how prorating rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDV.Data.Controllers;
using PDV.Data.Domain;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Domain.Enum;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class VendaTests : BancoTeste
    {
        protected readonly VendaController Controller = new VendaController();

        internal static Venda NovaVenda(decimal bruto, decimal desconto = 0, decimal acrescimo = 0)
        {
            var venda = new Venda
            {
                MovimentoId = "M1", TerminalId = "1", EmpresaId = "E1", OperadorId = "U1", DataVenda = DateTime.Today, HoraVenda = "10:00",
                ValorBruto = bruto, ValorDesconto = desconto, ValorAcrescimo = acrescimo, ValorLiquido = bruto - desconto + acrescimo
            };
            new VendaRepository().Create(venda);
            return venda;
        }

        internal static VendaItem NovoItem(Venda venda, string produtoId, decimal valor)
        {
            // NCM, CEST, tax, unit and description come from the stored product, so the fiscal
            // calculations later see the product's values.
            var p = new ProdutoRepository().GetById(produtoId);
            var item = new VendaItem
            {
                Id = Guid.NewGuid().ToString(), CodigoVenda = venda.Id, CodigoProduto = p.Id, Quantidade = 1, Descricao = p.Descricao, ValorUnitario = valor,
                ValorBruto = valor, ValorLiquido = valor, NCM = p.NCM, CEST = p.CEST, TributoId = p.TributoId, CodigoUnidade = p.CodigoUnidade, Unidade = p.Unidade
            };
            new VendaItemRepository().RegistrarItem(item);
            return item;
        }

        /// <summary>
        /// Single throws if the sale is missing under M1 or appears more than once.
        /// </summary>
        internal static Venda Gravada(Venda venda) => new VendaRepository().GetAll(new GetAllVendaRequest { MovimentoId = "M1" }).Single(v => v.Id == venda.Id);

        [Fact]
        public void C1_RegistraCancelaELista()
        {
            var venda = NovaVenda(35.40m);
            var arroz = NovoItem(venda, "P1", 25.90m);
            NovoItem(venda, "P2", 9.50m);

            // Cancelling flags the item instead of deleting it, so both rows still come back
            // below.
            new VendaItemRepository().CancelarItem(arroz);

            var itens = new VendaItemRepository().GetAllItensByVendaId(venda.Id).OrderBy(i => i.CodigoProduto).ToList();
            Assert.Equal(new[] { true, false }, itens.Select(i => i.Cancelado));
            Assert.Equal(("22021000", "0300700", 9.50m), (itens[1].NCM, itens[1].CEST, itens[1].ValorLiquido));
        }

        [Fact]
        public void C2_PagamentosNumeradosRemovidosEEstornados()
        {
            var venda = NovaVenda(50m);
            var dinheiro = new VendaPag { VendaId = venda.Id, FuncionarioId = "U1", TituloId = "T1", ValorPago = 20m, ValorInformado = 30m };
            Controller.RegistrarPagamento(dinheiro, venda);
            Controller.RegistrarPagamento(new VendaPag { VendaId = venda.Id, FuncionarioId = "U1", TituloId = "T2", ValorPago = 30m, ValorInformado = 30m }, venda);

            // Payments are numbered 1 and 2 in the order they were registered. The sale totals are
            // sums over its payments: paid 20 + 30 = 50, informed 30 + 30 = 60.
            Assert.Equal(new[] { 1, 2 }, Controller.GetAllPagamentosByVendaId(venda.Id).Select(p => p.Sequencia));
            Assert.Equal((50m, 60m), (Gravada(venda).ValorPago, Gravada(venda).ValorInformado));

            // Removing the first payment recomputes the totals from the remaining one, giving 30
            // and 30.
            Controller.RemoverPagamentoSelecinado(venda, dinheiro);
            Assert.Equal("T2", Controller.GetAllPagamentosByVendaId(venda.Id).Single().TituloId);
            Assert.Equal((30m, 30m), (Gravada(venda).ValorPago, Gravada(venda).ValorInformado));

            // Estornar deletes every payment and zeroes both totals; a null sale throws
            // ApplicationException.
            Controller.EstornarPagamentos(venda);
            Assert.Empty(Controller.GetAllPagamentosByVendaId(venda.Id));
            Assert.Equal((0m, 0m), (Gravada(venda).ValorPago, Gravada(venda).ValorInformado));
            Assert.Throws<ApplicationException>(() => Controller.EstornarPagamentos(null));
        }

        [Fact]
        public void C2_PagamentoDeVendaNaoGravadaVoltaAtras()
        {
            var venda = new Venda { Id = Guid.NewGuid().ToString() };

            // This sale was never saved, so updating its totals fails. The payment insert is
            // undone along with it, and no payment is left for the sale.
            var ex = Assert.Throws<ApplicationException>(() => Controller.RegistrarPagamento(new VendaPag { VendaId = venda.Id, FuncionarioId = "U1", TituloId = "T1", ValorPago = 10m, ValorInformado = 10m }, venda));

            Assert.StartsWith("Ocorreu um erro inesperado ao tentar atualizar", ex.Message);
            Assert.Empty(Controller.GetAllPagamentosByVendaId(venda.Id));
        }

        [Fact]
        public void C3_ClienteComCidadeEDescontoAcrescimo()
        {
            var venda = NovaVenda(100m);
            var cliente = new Pessoa { Id = "C1", RazaoSocial = "Maria Silva", CnpjCpf = "123.456.789-09", Logradouro = "Rua A", Numero = "1", Bairro = "Centro", UF = "SP", CEP = "01001-000", CidadeId = "3550308", TipoPessoa = TipoPessoaPDV.Fisica };

            // The customer's city id is resolved into the city name and IBGE code stored on the
            // sale.
            Controller.AtualizarClienteVenda(cliente, venda);
            venda.ValorDesconto = 5m;
            venda.ValorAcrescimo = 2m;
            venda.ValorLiquido = 97m;
            // Discount and surcharge are set on the object before saving: 100 - 5 + 2 = 97.
            Controller.AtualizarDescontoAcrescimo(venda);

            var gravada = Gravada(venda);
            Assert.Equal(("C1", "Maria Silva", "3550308", "São Paulo", "3550308"), (gravada.ClienteId, gravada.ClienteNome, gravada.ClienteCidadeId, gravada.ClienteCidadeNome, gravada.ClienteCidadeCodigoIbge));
            Assert.Equal((5m, 2m, 97m), (gravada.ValorDesconto, gravada.ValorAcrescimo, gravada.ValorLiquido));

            // Cidade desconhecida: a venda mantém a cidade anterior.
            cliente.CidadeId = "9999999";
            // An unknown city id keeps the stored city instead of clearing it.
            Controller.AtualizarClienteVenda(cliente, venda);
            Assert.Equal("3550308", Gravada(venda).ClienteCidadeId);
        }

        [Fact]
        public void C4_FinalizaComRateioETroco()
        {
            // Gross 120 with a discount of 10 leaves 110. Paying 110 with 150 informed gives
            // change of 40.
            var venda = NovaVenda(120m, desconto: 10m);
            var itens = new List<VendaItem> { NovoItem(venda, "P1", 30m), NovoItem(venda, "P2", 90m) };
            Controller.RegistrarPagamento(new VendaPag { VendaId = venda.Id, FuncionarioId = "U1", TituloId = "T1", ValorPago = 110m, ValorInformado = 150m }, venda);

            // Finalizing sets Faturado, today's billing date and ValorProdutos as the item total
            // of 120. It prorates the discount by each item's share: 10 x 30/120 = 2.50 and 10 x
            // 90/120 = 7.50, which leaves liquids of 27.50 and 82.50.
            Controller.FinalizarVenda(venda, itens);

            var gravada = Gravada(venda);
            Assert.Equal((SituacaoVendaPDV.Faturado, 40m, 120m, DateTime.Today), (gravada.Situacao, gravada.ValorTroco, gravada.ValorProdutos, gravada.DataFaturamento.Date));
            var salvos = new VendaItemRepository().GetAllItensByVendaId(venda.Id).OrderBy(i => i.CodigoProduto).ToList();
            Assert.Equal(new[] { 2.50m, 7.50m }, salvos.Select(i => i.DescontoVenda));
            Assert.Equal(new[] { 27.50m, 82.50m }, salvos.Select(i => i.ValorLiquido));

            // Vendas faturadas pendentes de sincronização, como o SincronizacaoController as busca.
            var pendentes = new GetAllVendaRequest { MovimentoId = "M1", SituacaoVenda = SituacaoVendaPDV.Faturado, SituacaoSincronizacao = { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro } };
            // Faturado sales whose sync state is NaoSincronizado or Erro count as pending; once
            // marked Sincronizado, the sale leaves the query.
            Assert.Equal(venda.Id, new VendaRepository().GetAll(pendentes).Single().Id);
            venda.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
            new VendaRepository().AtualizarSituacaoSincronizacao(venda);
            Assert.Empty(new VendaRepository().GetAll(pendentes));
        }

        [Fact]
        public void C5_GeraESalvaDadosDaNotaFiscal()
        {
            var venda = NovaVenda(109.50m);
            var itens = new List<VendaItem> { NovoItem(venda, "P1", 100m), NovoItem(venda, "P2", 9.50m) };

            // The first call fills the fiscal fields on the in-memory sale and items, and the
            // second persists them. Note number 101 follows the terminal's starting number of 100
            // checked in SessaoTests.
            Controller.GerarDadosNotaFiscal(venda, itens);
            Controller.SalvarDadosNotaFiscal(venda);

            var gravada = Gravada(venda);
            Assert.Equal((101, 1, "Venda de mercadoria", "SF1"), (gravada.NotaFiscalNumero, gravada.NotaFiscalSerie, gravada.NotaFiscalNaturezaOperacao, gravada.NotaFiscalSerieFiscalId));
            // cNF has eight digits and never starts with zero.
            Assert.Matches("^[1-9][0-9]{7}$", gravada.NotaFiscalCNF);

            var salvos = new VendaItemRepository().GetAllItensByVendaId(venda.Id).OrderBy(i => i.CodigoProduto).ToList();
            // P1 uses CFOP 5102 and CST 000, with an ICMS base of 100 and ICMS of 18 at 18%.
            Assert.Equal(("5102", "000", 100m, 18m, 20.45m), (salvos[0].NotaFiscalCFOP, salvos[0].NotaFiscalCSTICMS, salvos[0].NotaFiscalBaseICMS, salvos[0].NotaFiscalValorICMS, salvos[0].NotaFiscalValorTributos));
            // ST: base 9,50 x 1,40 = 13,30; 13,30 x 18% - 1,71 = 0,68.
            Assert.Equal(("5405", 1.71m, 13.30m, 0.68m), (salvos[1].NotaFiscalCFOP, salvos[1].NotaFiscalValorICMS, salvos[1].NotaFiscalBaseICMSST, salvos[1].NotaFiscalValorICMSST));
            // PIS and COFINS are read from the in-memory list, not from the reloaded rows: 0.65%
            // of 100 gives 0.65, and COFINS comes to 3.00.
            Assert.Equal((0.65m, 0.65m, 3.00m), (itens[0].NotaFiscalAliquotaPIS, itens[0].NotaFiscalValorPIS, itens[0].NotaFiscalValorCOFINS));
        }

        [Theory]
        [InlineData(10, 0)]
        [InlineData(0, 10)]
        public void RateioPelaParticipacaoUltimoItemFicaComADiferenca(int desconto, int acrescimo)
        {
            // Three items of 10 on a 30 sale. Each share is 10/30 of 10, which is 3.333, rounded
            // to 3.33 for the first two items. The last item takes 10 - 6.66 = 3.34, so the shares
            // add up exactly.
            var venda = NovaVenda(30m, desconto, acrescimo);
            var itens = Enumerable.Range(0, 3).Select(_ => NovoItem(venda, "P1", 10m)).ToList();

            Controller.FinalizarVenda(venda, itens);

            var rateio = desconto > 0 ? itens.Select(i => i.DescontoVenda) : itens.Select(i => i.ValorAcrescimo);
            Assert.Equal(new[] { 3.33m, 3.33m, 3.34m }, rateio);
            // The stored item liquids sum to the sale's liquid value of 20 or 40, which shows the
            // rounding remainder was absorbed.
            Assert.Equal(venda.ValorLiquido, new VendaItemRepository().GetAllItensByVendaId(venda.Id).Sum(i => i.ValorLiquido));
        }
    }
}
