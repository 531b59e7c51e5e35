/*
 * Checks the tax fields that VendaController.GerarDadosNotaFiscal fills on sale items: ICMS, ICMS
 * ST and credit by CST or fiscal rule, PIS and COFINS, the NotaFiscalValorIcmsMonoRet amount,
 * approximate taxes from the NCM, and the invoice number. The constructor adds two fiscal rules
 * and sets P1's MVA and the ICMS credit rate. Gerar then rewrites P1's output rule TTS1 for each
 * case, builds a one-item sale with the VendaTests helpers and runs the controller. Expected
 * values are worked from a 100.00 item unless a case changes the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PDV.Data.Controllers;
using PDV.Data.Core;
using PDV.Data.Repository;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class NotaFiscalDadosTests : BancoTeste
    {
        private readonly VendaController _controller = new VendaController();

        /// <summary>
        /// xUnit runs this constructor before every test. Dapper runs the INSERT once per array
        /// element, adding R1, which generates ICMS with credit, and R2, which deducts ICMS from
        /// the PIS/COFINS base.
        /// </summary>
        public NotaFiscalDadosTests()
        {
            var cad = Conexao.GetConexaoCad();
            cad.Execute(@"INSERT INTO regra_fiscal (id, descricao, gerar_icms, gerar_credito_icms, gerar_icms_st, descontar_icms_base_pis_cofins)
                          VALUES (@Id, @Descricao, @Icms, @Credito, 0, @Descontar)",
                new[] { new { Id = "R1", Descricao = "ICMS com crédito", Icms = 1, Credito = 1, Descontar = 0 }, new { Id = "R2", Descricao = "Exclui ICMS da base", Icms = 0, Credito = 0, Descontar = 1 } });
            // An MVA of 40% turns a 100.00 item into an ST base of 140.00 before any reduction.
            cad.Execute("UPDATE produto SET percentual_mva = 40 WHERE id = 'P1'");
            // The credit rate lives on the static AppInfo, and 2.5% gives a credit of 2.50 on
            // 100.00.
            AppInfo.ConfiguracaoGestor.CreditoICMSAliquota = 2.5m;
        }

        /// <summary>Troca a tributação de saída do P1 (TTS1) e gera os dados da nota de um item de 100,00.</summary>
        private VendaItem Gerar(string cstIcms, string regraIcms = null, decimal reducao = 0, decimal reducaoSt = 0, decimal aliqDestino = 18, int modalidadeSt = 5,
            string cstPisCofins = "01", string regraPisCofins = null, decimal valor = 100m)
        {
            var cad = Conexao.GetConexaoCad();
            // PIS and COFINS get the same CST, and the tribute's differential rates are fixed at
            // 1.65 and 7.6.
            cad.Execute(@"UPDATE tributo_tipo_mov_sai SET cst_icms = @CstIcms, icms_regra_fiscal_id = @RegraIcms, reducao_bc_icms = @Reducao, reducao_bc_icms_st = @ReducaoSt,
                            aliquota_icms_uf_dest = @AliqDestino, cst_pis = @Cst, cst_cofins = @Cst, piscofins_regra_fiscal_id = @RegraPisCofins, aliq_pis_dif = 1.65, aliq_cofins_dif = 7.6
                          WHERE id = 'TTS1'",
                new { CstIcms = cstIcms, RegraIcms = regraIcms, Reducao = reducao, ReducaoSt = reducaoSt, AliqDestino = aliqDestino, Cst = cstPisCofins, RegraPisCofins = regraPisCofins });
            cad.Execute("UPDATE produto SET modalidade_bc_st = @Modalidade WHERE id = 'P1'", new { Modalidade = modalidadeSt });

            var venda = VendaTests.NovaVenda(valor);
            var item = VendaTests.NovoItem(venda, "P1", valor);
            // GerarDadosNotaFiscal fills the fields on the item object passed in, and that same
            // object is returned for the assertions.
            _controller.GerarDadosNotaFiscal(venda, new List<VendaItem> { item });
            return item;
        }

        [Theory]
        [InlineData("000", null, 100, 18, 0, 0, 0)]
        [InlineData("010", null, 100, 18, 126, 4.68, 0)]     // ST: 140 - 10% = 126; 126 x 18% - 18 = 4,68
        [InlineData("020", null, 80, 14.40, 0, 0, 0)]
        [InlineData("030", null, 0, 0, 126, 4.68, 0)]
        [InlineData("070", null, 80, 14.40, 100.80, 3.74, 0)] // 80 x 1,4 = 112 - 10% = 100,80; 18,14 - 14,40
        [InlineData("0101", null, 0, 0, 0, 0, 2.50)]
        [InlineData("0201", null, 0, 0, 140, 7.20, 2.50)]  // sem redução da base ST
        [InlineData("999", "R1", 80, 14.40, 0, 0, 2.50)]       // regra fiscal: CST sem caso, redução pelo tributo
        public void IcmsPorRegraOuPorCst(string cst, string regra, decimal baseIcms, decimal icms, decimal baseSt, decimal st, decimal credito)
        {
            // Every case uses a 20% base reduction and a 10% ST reduction at 18%, so 100 - 20% =
            // 80 and 80 x 18% = 14.40. For 0201 the ST base is not reduced: 140 x 18% = 25.20,
            // minus the 18.00 of own ICMS, gives 7.20. Credit cases give 100 x 2.5% = 2.50.
            var item = Gerar(cst, regra, reducao: 20, reducaoSt: 10);

            Assert.Equal((baseIcms, icms, baseSt, st, credito), (item.NotaFiscalBaseICMS, item.NotaFiscalValorICMS, item.NotaFiscalBaseICMSST, item.NotaFiscalValorICMSST, item.ValorCreditoICMS));
        }

        [Theory]
        [InlineData("099", 5, 18, "CST ICMS não definido")]
        [InlineData("010", 4, 18, "Modalidade ST não implementada")]
        [InlineData("010", 5, 0, "alíquota de ICMS do destino")]
        public void IcmsSemCalculoInterrompeANota(string cst, int modalidadeSt, decimal aliqDestino, string mensagem)
        {
            // Assert.Throws requires exactly ApplicationException, and only part of the message is
            // compared.
            var erro = Assert.Throws<ApplicationException>(() => Gerar(cst, aliqDestino: aliqDestino, modalidadeSt: modalidadeSt));
            Assert.Contains(mensagem, erro.Message);
        }

        [Theory]
        [InlineData("01", null, 100, 0.65, 0.65, 3.00)]
        [InlineData("01", "R2", 82, 0.65, 0.53, 2.46)] // base sem o ICMS de 18,00
        [InlineData("02", null, 100, 1.65, 1.65, 7.60)] // alíquotas diferenciadas do tributo
        [InlineData("02", null, 100, 2.10, 2.10, 9.00, true)] // alíquotas diferenciadas do produto
        [InlineData("03", null, 0, 0.65, 0.01, 0.03)]   // por quantidade
        [InlineData("49", null, 0, 0, 0, 0)]
        public void PisCofinsPorCst(string cst, string regra, decimal basePis, decimal aliqPis, decimal pis, decimal cofins, bool aliquotaDoProduto = false)
        {
            // For the case flagged true, product rates of 2.1 and 9 replace the tribute's 1.65 and
            // 7.6.
            if (aliquotaDoProduto)
                Conexao.GetConexaoCad().Execute("UPDATE produto SET aliq_pis_dif = 2.1, aliq_cofins_dif = 9 WHERE id = 'P1'");
            // Lido de volta do banco, como a nota e a reimpressão o leem.
            var item = new VendaItemRepository().GetAllItensByVendaId(Gerar("000", cstPisCofins: cst, regraPisCofins: regra).CodigoVenda).Single();

            // The PIS and COFINS bases are expected to be equal. With R2 the base is 100 - 18.00
            // ICMS = 82, so 82 x 0.65% = 0.533, which rounds to 0.53, and 82 x 3% = 2.46. Without
            // a rule, 100 gives 0.65 and 3.00.
            Assert.Equal((basePis, basePis, aliqPis, pis, cofins), (item.NotaFiscalBasePIS, item.NotaFiscalBaseCOFINS, item.NotaFiscalAliquotaPIS, item.NotaFiscalValorPIS, item.NotaFiscalValorCOFINS));
        }

        [Fact]
        public void IcmsMonofasicoRetidoPelaAliquotaAdRemPorUnidade()
        {
            // Alíquota ad rem de 1,47 por unidade: 1 unidade de 50,00 retém 1,47 (não 1,47% de 50,00).
            Conexao.GetConexaoCad().Execute("UPDATE produto SET aliq_adrem_icms_ret = 1.47 WHERE id = 'P1'");
            var item = Gerar("061", "R2", valor: 50m);

            // The sale of one unit forms a quantity base of 1.
            Assert.Equal((1.47m, 1m), (item.NotaFiscalValorIcmsMonoRet, item.NotaFiscalQuantidadeBCMonoRet));
        }

        [Fact]
        public void RegraDeSaidaDeOutraEmpresaNaoServe()
        {
            Conexao.GetConexaoCad().Execute(@"INSERT INTO tributo_tipo_mov_sai (id, tributo_tipo_mov_id, uf, cst_icms, cst_pis, cst_cofins, cfop, modelo, aliquota_icms, empresa_id)
                                              VALUES ('TTS9', 'TTM1', 'SP', '060', '01', '01', '5405', '65', 0, 'E9')");

            // TTS9 belongs to company E9, so the item still takes TTS1's CFOP and CST.
            var item = Gerar("000");

            Assert.Equal(("5102", "000"), (item.NotaFiscalCFOP, item.NotaFiscalCSTICMS));
        }

        [Fact]
        public void TributosAproximadosPelasAliquotasDoNcm()
        {
            // 11,50 x 13,45% = 1,54675 -> 1,55; 11,50 x 7% = 0,805 -> 0,80 (arredondamento ABNT).
            Assert.Equal(2.35m, Gerar("000", valor: 11.50m).NotaFiscalValorTributos);

            // An NCM with no rates gives 0 instead of failing.
            Conexao.GetConexaoCad().Execute("UPDATE produto SET ncm = @Ncm WHERE id = 'P1'", new { Ncm = "99999999" });
            Assert.Equal(0m, Gerar("000").NotaFiscalValorTributos);
        }

        [Fact]
        public void NumeroDaNotaContinuaDoUltimoGravado()
        {
            var venda = VendaTests.NovaVenda(10m);
            // A sale numbered 250 is saved first, so the next generated number must follow it: 250
            // + 1 = 251.
            venda.NotaFiscalNumero = 250;
            _controller.SalvarDadosNotaFiscal(venda);

            var outra = VendaTests.NovaVenda(10m);
            _controller.GerarDadosNotaFiscal(outra, new List<VendaItem> { VendaTests.NovoItem(outra, "P1", 10m) });

            Assert.Equal(251, outra.NotaFiscalNumero);
        }
    }
}
