/*
 * Tests NF-e authorization through NotaFiscalController against the database shared by the "Banco"
 * collection. NovaVenda builds a two-item sale from seeded products, stores the items, lets
 * VendaController fill the fiscal data and attaches one credit card payment. Inicializado prepares
 * the controller's NFe service, which must run before AutorizarNFe. A self-signed PFX is generated
 * once for the class and written into the global configuration before every test. The tests cover
 * normal authorization in both sync modes, offline contingency, rejection, incomplete
 * configuration, monophasic ICMS totals and how title types map to payment forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Informacoes.Pagamento;
using PDV.Data.Controllers;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Enums;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Data.Utils;
using PDV.Domain.Enum;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so tests that share the database
    /// and the static AppInfo settings do not interfere with each other.
    /// </summary>
    [Collection("Banco")]
    public class NotaFiscalTests : BancoTeste
    {
        // A senha protegida do certificado ("1234") vem do cadastro de exemplo.
        private static readonly string Certificado = CriarCertificado("1234");

        /// <summary>
        /// The constructor runs once per test, so each test starts with this class's certificate
        /// even if an earlier test changed the setting.
        /// </summary>
        public NotaFiscalTests()
        {
            AppInfo.ConfiguracaoGestor.CertificadoDigitalArquivo = Certificado;
        }

        /// <summary>
        /// Creates a 2048-bit RSA key and a self-signed SHA-256 certificate that became valid one
        /// day ago and expires in a year. It returns the PFX export, protected by the given
        /// password, as Base64 text.
        /// </summary>
        private static string CriarCertificado(string senha)
        {
            using var rsa = RSA.Create(2048);
            var pedido = new CertificateRequest("CN=MERCADO EXEMPLO LTDA:11222333000181", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var cert = pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            // CreateSelfSigned returns a certificate that holds the private key, so the PFX export
            // includes the key needed for signing.
            return Convert.ToBase64String(cert.Export(X509ContentType.Pfx, senha));
        }

        /// <summary>Venda de dois itens paga no cartão, com os dados fiscais de GerarDadosNotaFiscal.</summary>
        private static AutorizarNFeRequest NovaVenda()
        {
            // Each call uses a new sale Id, so items and notes from earlier calls are not mixed
            // in.
            var venda = new Venda { Id = Guid.NewGuid().ToString() };
            var produtos = new ProdutoRepository();
            // The sale has quantity 2 of the first barcode and 3 of the second. Sequencia is the
            // index plus one, so the items are numbered 1 and 2. Bruto equals líquido because no
            // discount is applied.
            var itens = new[] { ("7891000100103", 2m), ("7891000100202", 3m) }.Select((x, i) =>
            {
                var p = produtos.GetProdutoPorCodigoBarra(x.Item1);
                return new VendaItem
                {
                    Id = Guid.NewGuid().ToString(), CodigoVenda = venda.Id, CodigoProduto = p.Id, CodigoProdutoInterno = p.CodigoInterno.ToString(), CodigoBarra = p.CodigoBarra,
                    Unidade = "UN", Sequencia = i + 1, Descricao = p.Descricao, Quantidade = x.Item2, ValorUnitario = p.ValorVenda,
                    ValorBruto = x.Item2 * p.ValorVenda, ValorLiquido = x.Item2 * p.ValorVenda, NCM = p.NCM, CEST = p.CEST, TributoId = p.TributoId
                };
            }).ToList();
            // The items are written to the item table before the sale goes to
            // GerarDadosNotaFiscal.
            itens.ForEach(new VendaItemRepository().RegistrarItem);
            // The sum of the two seeded line totals is the 80.30 that the authorization test
            // expects in vPag.
            var total = itens.Sum(x => x.ValorLiquido);
            (venda.ValorBruto, venda.ValorLiquido, venda.ValorPago) = (total, total, total);
            // Fills the sale's fiscal data, such as the note number, which later ends up in the
            // access key.
            new VendaController().GerarDadosNotaFiscal(venda, itens);
            // With card brand control on, the brand and the authorization code appear in the XML
            // as tBand and cAut.
            AppInfo.ConfiguracaoGestor.VendaControleBandeiraCartao = true;
            // Title T2 is a credit card, which the authorization test expects as tPag 03.
            // Mastercard appears as tBand 02.
            var pagamento = new VendaPag { TituloId = "T2", TituloTipoTitulo = TipoTituloPDV.CartaoCredito, ValorPago = total, ValorInformado = total,
                                           BandeiraCartaoId = "B2", TipoBandeiraNFe = TipoBandeiraPDV.Mastercard, CodigoAutorizacaoCartao = "123456" };
            return new AutorizarNFeRequest { Venda = venda, Itens = itens, Pagamentos = new List<VendaPag> { pagamento } };
        }

        /// <summary>
        /// InicializarServicoNFe is async and is blocked on here. Without it, AutorizarNFe throws
        /// ApplicationException, as the incomplete-configuration test shows.
        /// </summary>
        private static NotaFiscalController Inicializado()
        {
            var controller = new NotaFiscalController();
            controller.InicializarServicoNFe().Wait();
            return controller;
        }

        /// <summary>
        /// The issuer's CNPJ, state and city code come from the seeded company data once
        /// initialization succeeds.
        /// </summary>
        [Fact]
        public void InicializarServicoNFeConfiguraOEmitente()
        {
            var controller = Inicializado();

            Assert.True(controller.emissaoConfigurada);
            Assert.Equal("11222333000181", controller.emitente.CNPJ);
            Assert.Equal(DFe.Classes.Entidades.Estado.SP, controller.enderecoEmitente.UF);
            Assert.Equal(3550308, controller.enderecoEmitente.cMun);
        }

        /// <summary>
        /// Runs once for each sync mode. Both must end with cStat 100 and the same XML content
        /// checks.
        /// </summary>
        [Theory]
        [InlineData(IndicadorSincronizacaoNotaFiscalEnumPDV.Sincrono)]
        [InlineData(IndicadorSincronizacaoNotaFiscalEnumPDV.Assincrono)]
        public void AutorizarNFeDaVendaAutoriza(IndicadorSincronizacaoNotaFiscalEnumPDV indicador)
        {
            AppInfo.ConfiguracaoGestor.IndicadorSincronizacaoNotaFiscal = indicador;
            var request = NovaVenda();

            var result = Inicializado().AutorizarNFe(request);

            Assert.Equal(SituacaoNFePDV.Autorizado, result.SituacaoNFe);
            Assert.Equal(100, result.Cstat);
            Assert.Equal("NFe" + result.ChaveAcesso, result.Data.infNFe.Id);
            // Per the NF-e key layout, after the state code and year-month come the CNPJ, model
            // 65, series 001, note number 000000101 and emission type 1. Eight code digits and the
            // check digit fill the remaining nine characters.
            Assert.Matches("^35[0-9]{4}11222333000181650010000001011[0-9]{9}$", result.ChaveAcesso);
            Assert.Matches("^[0-9]{15}$", result.Protocolo);
            Assert.StartsWith($"https://www.homologacao.nfce.fazenda.sp.gov.br/qrcode?p={result.ChaveAcesso}|2|2|1|", result.EndConsulta);
            // The authorized XML must be saved as <key>.xml in the authorized-documents folder for
            // the issuer's CNPJ, with exactly the returned content.
            var arquivo = Path.Combine(Util.GetDiretorioXML(TipoDiretorioXML.Autorizados, "11222333000181"), result.ChaveAcesso + ".xml");
            Assert.Equal(result.XML, File.ReadAllText(arquivo));
            Assert.Contains($"<nProt>{result.Protocolo}</nProt>", result.XML);
            Assert.Contains("<detPag><tPag>03</tPag><vPag>80.30</vPag>", result.XML);
            Assert.Contains("<tBand>02</tBand><cAut>123456</cAut>", result.XML);
        }

        [Fact]
        public void ContingenciaOfflineAssinaDeNovoComNovaChave()
        {
            // With offline contingency enabled, the note is not authorized online and comes back
            // unsent with cStat -1.
            AppInfo.ConfiguracaoTerminal.HabilitarContingenciaOffline = true;

            var result = Inicializado().AutorizarNFe(NovaVenda());

            Assert.Equal(SituacaoNFePDV.Contingencia, result.SituacaoNFe);
            Assert.Equal(-1, result.Cstat);
            Assert.Equal(TipoEmissao.teOffLine, result.Data.infNFe.ide.tpEmis);
            Assert.Equal("NFe" + result.ChaveAcesso, result.Data.infNFe.Id);
            // Index 34 of the key is the emission-type digit: 2 (state) + 4 (year-month) + 14
            // (CNPJ) + 2 (model) + 3 (series) + 9 (number) = 34. A '9' there shows the key was
            // rebuilt for offline emission.
            Assert.Equal('9', result.ChaveAcesso[34]);
            Assert.Contains(result.ChaveAcesso, result.EndConsulta);
            // Whitespace is preserved because XML-DSig digests cover the exact text, and
            // reformatting would make a valid signature fail.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(result.XML);
            var assinatura = new SignedXml(doc);
            assinatura.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // CheckSignature with no arguments uses the key embedded in the signature's KeyInfo.
            // It passes only if the XML was signed again after the emission type and key changed.
            Assert.True(assinatura.CheckSignature());
        }

        /// <summary>
        /// Each row removes one required setting. Initialization must fail with that exact message,
        /// leave emissaoConfigurada false and block any later AutorizarNFe.
        /// </summary>
        [Theory]
        [InlineData("csc_id", "ID CSC não definido nos parâmetros da empresa.")]
        [InlineData("csc_numero", "Número CSC não definido nos parâmetros da empresa.")]
        [InlineData("cidade", "Cidade do emitente não encontrada.")]
        [InlineData("certificado", "Tipo de certificado não implementado.")]
        public void InicializarServicoNFeRecusaConfiguracaoIncompleta(string falta, string mensagem)
        {
            var cfg = AppInfo.ConfiguracaoGestor;
            if (falta == "csc_id") cfg.CSC_ID = "";
            if (falta == "csc_numero") cfg.CSC_Numero = null;
            if (falta == "cidade") AppInfo.Empresa.CidadeId = "9999999";
            // Switching the certificate source from file to the certificate store is the case the
            // controller reports as not implemented.
            if (falta == "certificado") cfg.CertificadoLocal = TipoCertificadoLocalPDV.Repositorio;
            var controller = new NotaFiscalController();

            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException as Wait does, so its Message can be compared.
            var erro = Assert.ThrowsAny<Exception>(() => controller.InicializarServicoNFe().GetAwaiter().GetResult());

            Assert.Equal(mensagem, erro.Message);
            Assert.False(controller.emissaoConfigurada);
            Assert.Throws<ApplicationException>(() => controller.AutorizarNFe(new AutorizarNFeRequest()));
        }

        [Fact]
        public void DocumentoRejeitadoVoltaComOMotivo()
        {
            var request = NovaVenda();
            // The key reserves nine digits for the note number, so 1000000000 cannot fit and the
            // service answers with rejection 502.
            request.Venda.NotaFiscalNumero = 1000000000; // dez dígitos: não cabe na chave de acesso

            var result = Inicializado().AutorizarNFe(request);

            // A rejection returns the service's reason, sets the status to Erro and keeps normal
            // emission with no protocol, so it is not handled as contingency.
            Assert.Equal(502, result.Cstat);
            Assert.StartsWith("Rejeição: Erro na Chave de Acesso", result.RetornoWebService);
            Assert.Equal(SituacaoNFePDV.Erro, result.SituacaoNFe);
            Assert.Equal(TipoEmissao.teNormal, result.Data.infNFe.ide.tpEmis);
            Assert.Null(result.Protocolo);
        }

        /// <summary>
        /// Sets up a monophasic ICMS case: rule R9 turns off ICMS generation, output tax TTS1 gets
        /// CST 061, and product P1 gets an ad rem rate of 1.47.
        /// </summary>
        [Fact]
        public void ItemMonofasicoCst61EntraNosTotais()
        {
            var cad = Conexao.GetConexaoCad();
            cad.Execute("INSERT INTO regra_fiscal (id, descricao, gerar_icms, gerar_credito_icms, gerar_icms_st, descontar_icms_base_pis_cofins) VALUES ('R9', 'Monofásico', 0, 0, 0, 0)");
            cad.Execute("UPDATE tributo_tipo_mov_sai SET cst_icms = '061', icms_regra_fiscal_id = 'R9' WHERE id = 'TTS1'");
            cad.Execute("UPDATE produto SET aliq_adrem_icms_ret = 1.47 WHERE id = 'P1'");

            var total = Inicializado().AutorizarNFe(NovaVenda()).Data.infNFe.total.ICMSTot;

            // Only P1 carries the rate, so the base is P1's 2 units and the retained tax is 2 ×
            // 1.47 = 2.94.
            Assert.Equal((2.94m, 2m), (total.vICMSMonoRet, total.qBCMonoRet)); // 2 unidades do P1 a 1,47
        }

        [Fact]
        public void GetTipoPagamentoPeloTipoDoTitulo()
        {
            var controller = new NotaFiscalController();

            // Nenhum has no payment form and raises a plain Exception with this message. The other
            // rows check one mapping per title type.
            Assert.Equal("Tipo do título não configurado.", Assert.Throws<Exception>(() => controller.GetTipoPagamento(TipoTituloPDV.Nenhum)).Message);
            Assert.Equal(FormaPagamento.fpCreditoEmLoja, controller.GetTipoPagamento(TipoTituloPDV.DuplicataMercantil));
            Assert.Equal(FormaPagamento.fpValeAlimentacao, controller.GetTipoPagamento(TipoTituloPDV.ValeAlimentacao));
            Assert.Equal(FormaPagamento.fpValeCombustivel, controller.GetTipoPagamento(TipoTituloPDV.ValeCombustivel));
            Assert.Equal(FormaPagamento.fpSemPagamento, controller.GetTipoPagamento(TipoTituloPDV.SemPagamento));
            Assert.Equal(FormaPagamento.fpPagamentoInstantaneoPIX, controller.GetTipoPagamento(TipoTituloPDV.PagamentoInstantaneoPIX));
        }
    }
}
