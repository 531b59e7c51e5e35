/*
 * Runs one whole sale through the PDV library, starting from empty local databases. It deletes the
 * two database files and reruns the cadastro.sql script, stores the company certificate, then logs
 * in and fills the AppInfo session fields that the controllers and repositories read. Next it
 * opens the cash movement, records a sale with two items and a discount, and pays it by PIX: it
 * creates a charge, pays that charge at the bank endpoint using the client certificate, checks its
 * status and registers the payment. It then finalizes the sale, computes and saves the fiscal data
 * and authorizes the NFC-e. Last, it totals and closes the movement, signs PDVClient in to the
 * Gestor server, sends the sales and the movement, and reads back what that server stored. Each
 * step uses ids made by an earlier one (movement, sale, charge), so the order of the steps
 * matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Dapper;
using PDV.Data.Controllers;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using PDV.Data.Pix;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Domain.Enum;
using PDV.Domain.Request;
using PDV.Domain.Vendas;

namespace PDV.Exemplo
{
    /// <summary>
    /// Exemplo da biblioteca: o que o front end faz numa venda, do login ao fechamento do caixa.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Pasta de dados nova a cada execução; a Conexao cria os bancos e aplica o schema.
            Directory.CreateDirectory(Conexao.GetDataBaseDirectory());
            // Both database files are removed so each run starts with no earlier data. The
            // directory is created first because File.Delete throws when the directory is missing,
            // but not when only the file is missing.
            foreach (var nome in new[] { Conexao.DB_CAD, Conexao.DB_MOV })
                File.Delete(Conexao.GetDataBasePath(nome));
            // Dapper's Execute runs the whole script through the cadastro connection, so the
            // schema and seed rows exist before any repository is used.
            Conexao.GetConexaoCad().Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cadastro.sql")));

            // Certificado A1 da empresa (NFC-e e PIX): o de teste que o substituto do Sicoob emite ao subir
            var pfx = Path.Combine(Environment.GetEnvironmentVariable("SICOOB_STUB_DIR") ?? Path.Combine(Path.GetTempPath(), "sicoob-stub"), "cliente.pfx");
            Conexao.GetConexaoCad().Execute("UPDATE configuracao SET certificado_digital_arquivo = @Arquivo", new { Arquivo = Convert.ToBase64String(File.ReadAllBytes(pfx)) });

            // Login e sessão
            AppInfo.Operador = new LoginRepository().Login(new Usuario { Login = "caixa", Senha = "123" }).Single();
            // First takes whichever company the repository lists first and throws when there is
            // none.
            AppInfo.Empresa = new EmpresaRepository().GetAll().First();
            AppInfo.ConfiguracaoGestor = new ConfiguracaoRepository().BuscarConfiguracao(AppInfo.Empresa.Id);
            AppInfo.Terminal = new PDVTerminalRepository().GetById("1");
            AppInfo.ConfiguracaoTerminal = new ConfiguracaoTerminal { AmbienteHomologacao = true };
            Console.WriteLine($"Operador: {AppInfo.Operador.Nome} - Empresa: {AppInfo.Empresa} - Terminal: {AppInfo.Terminal.Descricao}");

            // Abertura do caixa
            var financeiro = new FinanceiroController();
            // ValorAbertura 100 is the opening cash of the movement. Only the Movimento part of
            // the response is kept, and its Id ties the sale and the closing to this movement.
            var movimento = financeiro.AbrirMovimento(new AbrirMovimentoRequest
            {
                ContaCorrenteId = AppInfo.Operador.ContaCorrentePadraoId,
                EmpresaId = AppInfo.Empresa.Id,
                DataMovimento = DateTime.Today,
                OperadorId = AppInfo.Operador.Id,
                OperadorNome = AppInfo.Operador.Nome,
                ValorAbertura = 100
            }).Movimento;
            Console.WriteLine($"Caixa aberto: {movimento}");

            // Venda com dois itens e um pagamento em dinheiro
            var venda = new Venda
            {
                DataVenda = DateTime.Today,
                HoraVenda = DateTime.Now.ToShortTimeString(),
                MovimentoId = movimento.Id,
                EmpresaId = AppInfo.Empresa.Id,
                TerminalId = AppInfo.Terminal.Id,
                OperadorId = AppInfo.Operador.Id,
                OperadorNome = AppInfo.Operador.Nome
            };
            // The sale is created before its items because NovoItem copies venda.Id into each
            // item's CodigoVenda.
            new VendaRepository().Create(venda);

            var produtos = new ProdutoRepository();
            var itens = new List<VendaItem>
            {
                NovoItem(venda, produtos.GetProdutoPorCodigoBarra("7891000100103"), 2, 1),
                NovoItem(venda, produtos.GetProdutoPorCodigoBarra("7891000100202"), 3, 2)
            };
            var itemRepository = new VendaItemRepository();
            // Each item goes through RegistrarItem one at a time, in list order, so sequences 1
            // and 2 are recorded in that order.
            itens.ForEach(itemRepository.RegistrarItem);

            // ValorBruto is the sum of quantity times unit price over the items. With the fixed
            // discount of 1.30, a gross of 20.00 would give a ValorLiquido of 18.70.
            venda.ValorBruto = itens.Sum(x => x.ValorBruto);
            venda.ValorDesconto = 1.30m;
            venda.ValorLiquido = venda.ValorBruto - venda.ValorDesconto;
            var vendaController = new VendaController();
            // This call gets the totals set just above, so it has to come after they are assigned.
            vendaController.AtualizarDescontoAcrescimo(venda);

            // Pagamento por PIX: cobrança no Sicoob (substituto stubs/Sicoob), paga lá como o banco do pagador faria
            var pix = new CobrancaPixService();
            var cobranca = pix.GerarCobrancaAsync("T3", venda.Id, venda.ValorLiquido).GetAwaiter().GetResult();
            Console.WriteLine($"PIX {cobranca.TxId} {cobranca.Valor:N2} ({cobranca.Status}): {cobranca.QrCodePayload}");
            using (var handler = new HttpClientHandler())
            {
                // The certificate uses the same PFX file that was stored in the configuration,
                // opened with password "1234".
                handler.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12FromFile(pfx, "1234"));
                // This pays the charge the way the payer's bank would. EnsureSuccessStatusCode
                // throws on a failed response, so the run stops before it queries the status.
                new HttpClient(handler).PostAsync($"https://api.sicoob.com.br/stub/cob/{cobranca.TxId}/pagar",
                    new StringContent("{\"pagador\":{\"nome\":\"Fulano de Tal\",\"cpf\":\"12345678909\"}}", Encoding.UTF8, "application/json"))
                    .GetAwaiter().GetResult().EnsureSuccessStatusCode();
            }
            // The status is queried after the payment, so the payer name and EndToEndId it prints
            // come from that payment.
            var statusPix = pix.ConsultarStatusAsync(cobranca.Id).GetAwaiter().GetResult();
            Console.WriteLine($"PIX {cobranca.TxId}: {statusPix.Status} - {statusPix.PagadorNome} {statusPix.EndToEndId}");

            var tituloPix = new TituloRepository().GetById("T3");
            // ValorPago and ValorInformado both equal ValorLiquido, so the sale is paid in full
            // with no change due.
            vendaController.RegistrarPagamento(new VendaPag
            {
                VendaId = venda.Id,
                FuncionarioId = AppInfo.Operador.Id,
                TituloId = tituloPix.Id,
                TituloDescricao = tituloPix.Descricao,
                TituloTipoTitulo = tituloPix.TipoTitulo,
                TituloTipoRecebimento = tituloPix.TipoRecebimento,
                Vencimento = DateTime.Today,
                ValorPago = venda.ValorLiquido,
                ValorInformado = venda.ValorLiquido
            }, venda);
            // This links the PIX charge to the sale after the payment has been registered.
            pix.VincularVenda(cobranca.Id, venda.Id);

            // This order is required: finalize, then GerarDadosNotaFiscal fills the per-item
            // fiscal fields (CFOP, CST, taxes) printed below, then SalvarDadosNotaFiscal saves
            // them along with the invoice number and series.
            vendaController.FinalizarVenda(venda, itens);
            vendaController.GerarDadosNotaFiscal(venda, itens);
            vendaController.SalvarDadosNotaFiscal(venda);
            Console.WriteLine($"{venda} - NFC-e nº {venda.NotaFiscalNumero} série {venda.NotaFiscalSerie}");
            foreach (var item in itens)
                Console.WriteLine($"  {item.Sequencia} {item.Descricao}: {item.Quantidade} x {item.ValorUnitario:N2} - desconto {item.DescontoVenda:N2} = {item.ValorLiquido:N2}" +
                                  $" | CFOP {item.NotaFiscalCFOP} CST {item.NotaFiscalCSTICMS} ICMS {item.NotaFiscalValorICMS:N2} ST {item.NotaFiscalValorICMSST:N2}" +
                                  $" PIS {item.NotaFiscalValorPIS:N2} COFINS {item.NotaFiscalValorCOFINS:N2} tributos {item.NotaFiscalValorTributos:N2}");

            // NFC-e da venda, autorizada pelo substituto da autoridade fiscal (stubs/NFe)
            var notaFiscal = new NotaFiscalController();
            // The NF-e service must finish starting up (Wait) before AutorizarNFe is called.
            notaFiscal.InicializarServicoNFe().Wait();
            // Payments are read back from storage rather than built again here, so the NFC-e shows
            // the payment that was actually recorded.
            var nfce = notaFiscal.AutorizarNFe(new AutorizarNFeRequest { Venda = venda, Itens = itens, Pagamentos = vendaController.GetAllPagamentosByVendaId(venda.Id).ToList() });
            Console.WriteLine($"NFC-e {nfce.SituacaoNFe} (cStat {nfce.Cstat}): chave {nfce.ChaveAcesso} - protocolo {nfce.Protocolo}");

            // Totalização e fechamento do caixa
            movimento = financeiro.TotalizarMovimento(movimento.Id);
            var conferencia = new MovimentoTituloRepository().GetMovimentoTitulos(movimento.Id);
            // Each counted value is set equal to the expected balance, so the closing records no
            // difference between counted and expected amounts.
            foreach (var titulo in conferencia)
                titulo.ValorConferencia = titulo.Saldo;
            financeiro.FecharMovimento(movimento.Id, conferencia);
            movimento = financeiro.GetMovimentoById(movimento.Id);
            Console.WriteLine($"Caixa {movimento.Situacao}: vendas {movimento.QtdeVenda} ({movimento.TotalVenda:N2}) - saldo {movimento.Saldo:N2}");
            // Titles with a zero balance are skipped in the printout.
            foreach (var titulo in conferencia.Where(x => x.Saldo != 0))
                Console.WriteLine($"  {titulo.TituloDescricao}: entradas {titulo.ValorEntrada:N2} saídas {titulo.ValorSaida:N2} saldo {titulo.Saldo:N2}");

            // Envio ao Gestor (back office); stand-in: dotnet run --project stubs/Gestor -- --urls http://127.0.0.1:5080
            AppInfo.DadosConexaoAPI = new ConfiguracaoConexaoLocal { ApiEnderecoServidor = "http://127.0.0.1:5080", ApiUsuario = "pdv", ApiSenha = "pdv123", ApiBancoDados = "gestor" };
            // A new client is created before Autenticar, because every later route except
            // sistema/info and autenticar needs the Bearer token it obtains.
            PDVClient.InitNewClient();
            PDVClient.Autenticar();
            var sincronizacao = new SincronizacaoController();
            // Pending sales are sent first, then the closed movement, then the server is asked to
            // pass the received records on to its own database.
            sincronizacao.SincronizarVendasPendentes(movimento.Id);
            sincronizacao.SincronizarFechamentoMovimento(movimento.Id);
            sincronizacao.SincronizarMovimentoAPIGestor(movimento.Id);
            // This reads back what the server stored for each collection, to check what was sent.
            foreach (var v in PDVClient.Get<List<SincronizarVendaPDVRequestDto>>("stub/armazem/vendas"))
                Console.WriteLine($"Gestor guardou a venda {v.Venda.Sequencia}: {v.VendaItens.Count} itens, líquido {v.Venda.ValorLiquido:N2}, pago {v.VendaPagamentos.Sum(x => x.ValorPago):N2}");
            foreach (var m in PDVClient.Get<List<SincronizarMovimentoPDVRequestDto>>("stub/armazem/movimentos"))
                Console.WriteLine($"Gestor guardou o caixa {m.Movimento}: {m.Movimento.Situacao}, vendas {m.Movimento.TotalVenda:N2}, saldo {m.Movimento.Saldo:N2}, {m.Titulos.Count} títulos");
        }

        /// <summary>
        /// Builds an unsaved item from a product at its sale price. ValorBruto and ValorLiquido are
        /// both quantity times ValorVenda, so an item starts with no discount of its own; for
        /// example, 3 x 4.50 gives 13.50 for both. The item gets a fresh GUID as its Id.
        /// </summary>
        private static VendaItem NovoItem(Venda venda, PDV.Domain.Estoque.Produto produto, decimal quantidade, int sequencia)
        {
            return new VendaItem
            {
                Id = Guid.NewGuid().ToString(),
                CodigoVenda = venda.Id,
                CodigoProduto = produto.Id,
                CodigoProdutoInterno = produto.CodigoInterno.ToString(),
                CodigoBarra = produto.CodigoBarra,
                CodigoUnidade = produto.CodigoUnidade,
                Unidade = produto.Unidade,
                Sequencia = sequencia,
                Descricao = produto.Descricao,
                Quantidade = quantidade,
                ValorUnitario = produto.ValorVenda,
                ValorBruto = quantidade * produto.ValorVenda,
                ValorLiquido = quantidade * produto.ValorVenda,
                NCM = produto.NCM,
                CEST = produto.CEST,
                TributoId = produto.TributoId
            };
        }
    }
}
