using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Pix;
using PDV.Data.Pix.Sicoob;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using Sicoob.Stub;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// These tests use only static helpers, so they need neither the "Banco" collection nor the
    /// fixture.
    /// </summary>
    public class ChavePixTests
    {
        /// <summary>
        /// Normalization removes spaces and punctuation from CPF, CNPJ and phone keys while keeping
        /// the leading "+". It lowercases e-mail and random keys. The validated form must be
        /// reported as the expected key type.
        /// </summary>
        [Theory]
        [InlineData(" 123.456.789-09 ", "12345678909", TipoChavePix.Cpf)]
        [InlineData("11.222.333/0001-81", "11222333000181", TipoChavePix.Cnpj)]
        [InlineData("Loja@Exemplo.COM", "loja@exemplo.com", TipoChavePix.Email)]
        [InlineData("+55 (11) 99876-5432", "+5511998765432", TipoChavePix.Celular)]
        [InlineData("123E4567-E89B-42D3-A456-426614174000", "123e4567-e89b-42d3-a456-426614174000", TipoChavePix.Aleatoria)]
        public void NormalizaEValidaCadaTipoDeChave(string chave, string normalizada, TipoChavePix tipo)
        {
            Assert.Equal(normalizada, ChavePixValidator.Normalizar(chave));
            Assert.True(ChavePixValidator.TryValidar(normalizada, out var obtido));
            Assert.Equal(tipo, obtido);
        }

        [Theory]
        [InlineData("123.456.789-00")]   // dígito verificador errado
        [InlineData("11.222.333/0001-80")]
        [InlineData("(11) 99999-8888")]  // celular sem +55
        [InlineData("loja@exemplo")]
        [InlineData("")]
        public void RecusaChaveForaDosFormatos(string chave)
        {
            Assert.False(ChavePixValidator.TryValidar(ChavePixValidator.Normalizar(chave), out _));
        }

        /// <summary>
        /// The prefix "loja-01" loses its hyphen and is uppercased, hence "LOJA0…". Two calls must
        /// differ. A prefix with no letters or digits falls back to "PDV". Base36 here means only
        /// A–Z and 0–9.
        /// </summary>
        [Fact]
        public void TxIdTemDe26a35CaracteresBase36ComOPrefixo()
        {
            var txid = PixTxIdGenerator.Gerar("loja-01");
            Assert.InRange(txid.Length, 26, 35);
            Assert.Matches("^LOJA0[A-Z0-9]+$", txid);
            Assert.True(PixTxIdGenerator.IsValido(txid));
            Assert.NotEqual(txid, PixTxIdGenerator.Gerar("loja-01"));
            Assert.StartsWith("PDV", PixTxIdGenerator.Gerar(" -- "));
        }
    }

    /// <summary>
    /// Sobe o substituto do Sicoob e o proxy em portas livres, confia na AC de teste (Root do usuário)
    /// e aponta o proxy padrão do HttpClient para ele, com 127.0.0.1/localhost indo direto.
    /// </summary>
    public sealed class SicoobFixture : IAsyncLifetime
    {
        /// <summary>
        /// The only client id the stub accepts. PixTests seeds both credentials with it, so whether
        /// a credential is accepted depends only on its stored secret.
        /// </summary>
        public const string ClientId = "pdv-cliente";
        // Os segredos protegidos do cadastro de exemplo: client_secret_protegido de CRED1 e certificado_senha.
        public const string ClientSecret = "segredo-exemplo";
        /// <summary>
        /// The same password protects the issued PFX and is used to load it again in PagarAsync.
        /// </summary>
        public const string SenhaCertificado = "1234";
        public SicoobStub Stub { get; } = new SicoobStub(new Dictionary<string, string> { [ClientId] = ClientSecret });
        public byte[] Pfx { get; private set; }
        private IWebProxy _proxyAnterior;

        /// <summary>
        /// The order matters. The stub starts first so its ports and CA exist, then it issues the
        /// client certificate. Its CA is added to the current user's Root store so HTTPS to the
        /// stub validates. Finally the default proxy is replaced.
        /// </summary>
        public async Task InitializeAsync()
        {
            await Stub.IniciarAsync();
            Pfx = Stub.EmitirCertificadoCliente("MERCADO EXEMPLO LTDA", SenhaCertificado);
            using (var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                root.Open(OpenFlags.ReadWrite);
                root.Add(X509CertificateLoader.LoadCertificate(Stub.Ac.RawData));
            }
            // The previous proxy is kept so DisposeAsync can restore it for the rest of the test
            // run.
            _proxyAnterior = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Stub.PortaProxy, true, new[] { "127.0.0.1", "localhost" });
        }

        /// <summary>
        /// Simulates a payer paying the charge. It posts to the stub's pay endpoint using the
        /// client certificate for mutual TLS, and the payer name and CPF then come back in the
        /// status query. A non-success response throws and fails the test.
        /// </summary>
        public async Task PagarAsync(string txid)
        {
            using var handler = new HttpClientHandler();
            handler.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12(Pfx, SenhaCertificado));
            using var http = new HttpClient(handler);
            var resp = await http.PostAsJsonAsync($"https://127.0.0.1:{Stub.Porta}/stub/cob/{txid}/pagar",
                new { pagador = new { nome = "Fulano de Tal", cpf = "12345678909" } });
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Undoes InitializeAsync in reverse: the proxy is restored, the test CA is removed from
        /// the Root store, and then the stub stops.
        /// </summary>
        public async Task DisposeAsync()
        {
            HttpClient.DefaultProxy = _proxyAnterior;
            using (var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                root.Open(OpenFlags.ReadWrite);
                root.Remove(X509CertificateLoader.LoadCertificate(Stub.Ac.RawData));
            }
            await Stub.DisposeAsync();
        }
    }

    /// <summary>
    /// IClassFixture shares one SicoobFixture across all tests in this class, while the constructor
    /// below still runs once per test.
    /// </summary>
    [Collection("Banco")]
    public class PixTests : BancoTeste, IClassFixture<SicoobFixture>
    {
        private readonly SicoobFixture _sicoob;
        private readonly CobrancaPixService _servico = new CobrancaPixService();
        private readonly TransacaoPixRepository _transacoes = new TransacaoPixRepository();

        public PixTests(SicoobFixture sicoob)
        {
            _sicoob = sicoob;
            var cad = Conexao.GetConexaoCad();
            // The fixture's PFX, stored in Base64 for company E1, is the certificate the service
            // presents to the stub.
            cad.Execute("UPDATE configuracao SET certificado_digital_arquivo = @Pfx WHERE empresa_id = 'E1'",
                new { Pfx = Convert.ToBase64String(sicoob.Pfx) });
            // CRED9 leva o segredo protegido de CRED1; CRED8, outro valor protegido (a senha do certificado), que o banco recusa.
            cad.Execute(@"INSERT INTO banco_api_credencial (id, empresa_id, banco, apelido, ambiente, client_id, client_secret_protegido, ativo)
                          VALUES (@Id, 'E1', '756', 'Sicoob', 2, @ClientId, @Segredo, 1)",
                new[] { new { Id = "CRED9", ClientId = SicoobFixture.ClientId, Segredo = "1uP+cvFNyqP+NbwOpCgSPKpPep0gaKovcLWJSo/pncA=" },
                        new { Id = "CRED8", ClientId = SicoobFixture.ClientId, Segredo = "24sgUuNvqqcd9TEaGM5EX79fO1ZFOJdT2u4h2h38J78=" } });
            // The key is stored formatted. The first charge test expects it in normalized
            // digits-only form on the transaction.
            cad.Execute("INSERT INTO conta_corrente (id, descricao, chave_pix, banco_api_credencial_id) VALUES ('CC9', 'Sicoob', @Chave, 'CRED9')",
                new { Chave = "11.222.333/0001-81" });
            // Title T9 is an on-sight PIX title of gateway type linked to CC9. Every successful
            // charge in these tests goes through it.
            cad.Execute(@"INSERT INTO titulo (id, descricao, tipo_titulo, tipo_recebimento, codigo_pdv, codigo_interno, tipo_pix, conta_corrente_id)
                          VALUES ('T9', 'PIX', 'PagamentoInstantaneoPIX', 'AVista', '9', 9, @TipoPix, 'CC9')", new { TipoPix = (int)TipoPixPDV.Gateway });
        }

        [Fact]
        public async Task G1_GeraCobrancaNoSicoobEGuardaPendente()
        {
            // Creates a 25.90 charge for sale V1 and then reads back the row the service stored.
            var cob = await _servico.GerarCobrancaAsync("T9", "V1", 25.90m);

            var t = _transacoes.GetById(cob.Id);
            Assert.Equal(StatusCobrancaPixPDV.Pendente, t.Status);
            Assert.Equal(cob.TxId, t.TxId);
            Assert.True(PixTxIdGenerator.IsValido(t.TxId));
            Assert.Equal("11222333000181", t.ChavePix);
            // In the EMV payload, "000201" is field 00 with length 02. "540525.90" is field 54
            // with length 05 holding the amount 25.90.
            Assert.StartsWith("000201", t.QrCodePayload);
            Assert.Contains("540525.90", t.QrCodePayload);
            Assert.Contains(t.Location, t.QrCodePayload);
            // The local expiry must be between 800 and 900 seconds after the charge was created.
            Assert.InRange((t.DataExpiracao - DateTime.Now).TotalSeconds, 800, 900);
            Assert.Equal(25.90m, t.Valor);
        }

        /// <summary>
        /// A charge stays pending until the stub is paid. It then becomes Pago, with the payer's
        /// data and a 32-character end-to-end id both returned and stored.
        /// </summary>
        [Fact]
        public async Task G2_ConsultaFicaPendenteViraPagoAposPagamentoEExpiraPeloRelogio()
        {
            var cob = await _servico.GerarCobrancaAsync("T9", "V1", 10m);
            Assert.Equal(StatusCobrancaPixPDV.Pendente, (await _servico.ConsultarStatusAsync(cob.Id)).Status);

            await _sicoob.PagarAsync(cob.TxId);
            var pago = await _servico.ConsultarStatusAsync(cob.Id);
            Assert.Equal(StatusCobrancaPixPDV.Pago, pago.Status);
            Assert.Equal("Fulano de Tal", pago.PagadorNome);
            Assert.Equal("12345678909", pago.PagadorDocumento);
            Assert.Equal(32, pago.EndToEndId.Length);
            Assert.Equal(StatusCobrancaPixPDV.Pago, _transacoes.GetById(cob.Id).Status);

            // Passada a janela local: expira a que o Sicoob não recebeu; a paga pouco antes fica paga.
            var outra = await _servico.GerarCobrancaAsync("T9", "V2", 10m);
            var pagaAntes = await _servico.GerarCobrancaAsync("T9", "V3", 10m);
            await _sicoob.PagarAsync(pagaAntes.TxId);
            // Dapper runs the update once per array element, moving the expiry of both charges to
            // one second in the past.
            Conexao.GetConexaoMov().Execute("UPDATE transacao_pix SET data_expiracao = @Data WHERE id = @Id",
                new[] { new { Data = DateTime.Now.AddSeconds(-1), outra.Id }, new { Data = DateTime.Now.AddSeconds(-1), pagaAntes.Id } });
            // The unpaid charge becomes Expirado both in the result and in the table. The charge
            // the bank already holds as paid stays Pago even though its local expiry has passed.
            Assert.Equal(StatusCobrancaPixPDV.Expirado, (await _servico.ConsultarStatusAsync(outra.Id)).Status);
            Assert.Equal(StatusCobrancaPixPDV.Expirado, _transacoes.GetById(outra.Id).Status);
            Assert.Equal(StatusCobrancaPixPDV.Pago, (await _servico.ConsultarStatusAsync(pagaAntes.Id)).Status);
        }

        /// <summary>
        /// Manual confirmation marks the charge as Pago and records the flag, the employee and the
        /// reason. A cancelled charge is final, so confirming it throws InvalidOperationException.
        /// </summary>
        [Fact]
        public async Task G3_ConfirmacaoManualMarcaPagoEEstadoFinalRecusa()
        {
            var cob = await _servico.GerarCobrancaAsync("T9", "V1", 10m);
            var st = await _servico.ConfirmarManualAsync(cob.Id, "comprovante conferido", "U2");

            Assert.Equal(StatusCobrancaPixPDV.Pago, st.Status);
            var t = _transacoes.GetById(cob.Id);
            Assert.True(t.ConfirmadaManual);
            Assert.Equal("U2", t.FuncionarioId);
            Assert.Equal("comprovante conferido", t.MotivoConfirmacaoManual);

            var cancelada = await _servico.GerarCobrancaAsync("T9", "V2", 10m);
            await _servico.CancelarAsync(cancelada.Id, "desistiu");
            await Assert.ThrowsAsync<InvalidOperationException>(() => _servico.ConfirmarManualAsync(cancelada.Id, "x", "U2"));
        }

        /// <summary>
        /// Cancelling changes the local row and also the bank side. The bank side is checked with a
        /// direct provider query that uses credential CRED9.
        /// </summary>
        [Fact]
        public async Task G4_CancelaNoSicoobELocalmente()
        {
            var cob = await _servico.GerarCobrancaAsync("T9", "V1", 10m);
            await _servico.CancelarAsync(cob.Id, "cliente desistiu");

            var t = _transacoes.GetById(cob.Id);
            Assert.Equal(StatusCobrancaPixPDV.Cancelado, t.Status);
            Assert.Equal("cliente desistiu", t.MotivoCancelamento);
            var cred = new BancoApiCredencialRepository().GetById("CRED9");
            var noBanco = await new SicoobPixProvider(new SicoobApiClient(new SicoobOAuthClient())).ConsultarCobrancaAsync(cred, cob.TxId);
            Assert.Equal("REMOVIDA_PELO_USUARIO_RECEBEDOR", noBanco.Status);
        }

        /// <summary>
        /// A charge created without a sale can be linked to one afterwards.
        /// </summary>
        [Fact]
        public async Task G5_VinculaACobrancaAVenda()
        {
            var cob = await _servico.GerarCobrancaAsync("T9", null, 10m);
            _servico.VincularVenda(cob.Id, "V7");
            Assert.Equal("V7", _transacoes.GetById(cob.Id).VendaId);
        }

        /// <summary>
        /// Each case breaks one precondition. An empty title or a zero amount raises
        /// ArgumentException, and configuration problems raise InvalidOperationException with the
        /// matching PixErrors message.
        /// </summary>
        [Theory]
        [InlineData("sem título", typeof(ArgumentException))]
        [InlineData("valor zero", typeof(ArgumentException))]
        [InlineData("não é PIX gateway", typeof(InvalidOperationException))]
        [InlineData("sem conta", typeof(InvalidOperationException))]
        [InlineData("sem chave", typeof(InvalidOperationException))]
        [InlineData("chave inválida", typeof(InvalidOperationException))]
        [InlineData("sem credencial", typeof(InvalidOperationException))]
        [InlineData("credencial recusada", typeof(InvalidOperationException))]
        public async Task RecusasAoGerarCobranca(string caso, Type excecao)
        {
            var cad = Conexao.GetConexaoCad();
            string titulo = "T9", mensagem = null;
            decimal valor = 10m;
            switch (caso)
            {
                case "sem título": titulo = ""; break;
                case "valor zero": valor = 0; break;
                case "não é PIX gateway": titulo = "T1"; mensagem = PixErrors.TITULO_NAO_E_PIX_GATEWAY; break;
                case "sem conta": cad.Execute("UPDATE titulo SET conta_corrente_id = NULL WHERE id = 'T9'"); mensagem = PixErrors.TITULO_SEM_CONTA_CORRENTE; break;
                case "sem chave": cad.Execute("UPDATE conta_corrente SET chave_pix = NULL WHERE id = 'CC9'"); mensagem = PixErrors.CONTA_SEM_CHAVE_PIX; break;
                // A CNPJ with a wrong check digit passes the null check but fails validation.
                case "chave inválida": cad.Execute("UPDATE conta_corrente SET chave_pix = @C WHERE id = 'CC9'", new { C = "11.222.333/0001-80" }); mensagem = PixErrors.CHAVE_PIX_INVALIDA; break;
                case "sem credencial": cad.Execute("UPDATE conta_corrente SET banco_api_credencial_id = NULL WHERE id = 'CC9'"); mensagem = PixErrors.CONTA_SEM_CREDENCIAL_VINCULADA; break;
                // CRED8's secret is not the one the stub holds, so authentication fails.
                case "credencial recusada": cad.Execute("UPDATE conta_corrente SET banco_api_credencial_id = 'CRED8' WHERE id = 'CC9'"); mensagem = PixErrors.AUTENTICACAO_FALHOU; break;
            }

            var ex = await Assert.ThrowsAsync(excecao, () => _servico.GerarCobrancaAsync(titulo, "V1", valor));
            if (mensagem != null) Assert.Equal(mensagem, ex.Message);
            // Any transacao_pix row left behind must be marked Erro. Assert.All also passes when
            // there are no rows, which covers failures raised before a row is written.
            var status = Conexao.GetConexaoMov().Query<int>("SELECT status FROM transacao_pix");
            Assert.All(status, s => Assert.Equal((int)StatusCobrancaPixPDV.Erro, s));
        }

        /// <summary>
        /// The first charge obtains a token. After the stub revokes all tokens, the second charge
        /// succeeds only if the service gets a new token when it receives HTTP 401, and the payment
        /// and status query then work normally.
        /// </summary>
        [Fact]
        public async Task TokenRecusadoComHttp401EhRenovadoUmaVez()
        {
            await _servico.GerarCobrancaAsync("T9", "V1", 10m);
            _sicoob.Stub.RevogarTokens();

            var cob = await _servico.GerarCobrancaAsync("T9", "V2", 10m);
            await _sicoob.PagarAsync(cob.TxId);
            Assert.Equal(StatusCobrancaPixPDV.Pago, (await _servico.ConsultarStatusAsync(cob.Id)).Status);
        }
    }
}
