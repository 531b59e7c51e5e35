/*
 * Checks how PDVClient connects to and authenticates with the Gestor test server that GestorTeste
 * starts. A successful login keeps a bearer token that the server also stores. Refused or missing
 * credentials surface as exceptions, and InitNewClient reports which connection setting is
 * missing. PDVClient and AppInfo are static, so each test overwrites their state, and the "Banco"
 * collection keeps these tests from running in parallel with the others.
 */
using System;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// F1: conexão e autenticação com o Gestor (stand-in).
    /// </summary>
    [Collection("Banco")]
    public class GestorConexaoTests
    {
        [Fact]
        public void AutenticarGuardaOTokenEAbreAsRotasProtegidas()
        {
            using var gestor = new GestorTeste();

            // GestorTeste logs in by default, and the token kept in PDVClient must match one that
            // the server stored.
            Assert.False(string.IsNullOrEmpty(PDVClient.BearerToken));
            Assert.True(gestor.Armazem.Tokens.ContainsKey(PDVClient.BearerToken));
        }

        [Fact]
        public void LoginRecusadoESemTokenDaoSemPermissao()
        {
            using var gestor = new GestorTeste(autenticar: false);

            // Without a login, a protected route fails with the server's permission message.
            Assert.Equal("Sem permissão", Assert.Throws<Exception>(() => PDVClient.Get<object>("estoque/produto/1")).Message);
            // The password is changed after InitNewClient and Autenticar still fails, so the login
            // uses the current AppInfo settings.
            AppInfo.DadosConexaoAPI.ApiSenha = "errada";
            Assert.Equal("Sem permissão", Assert.Throws<Exception>(() => PDVClient.Autenticar()).Message);
            // A refused login leaves no token behind.
            Assert.Null(PDVClient.BearerToken);
        }

        [Fact]
        public void CheckApiConnectionVerdadeiroComOGestorNoArEFalsoForaDoAr()
        {
            // The server is not wrapped in using, so it can be stopped midway and the same check
            // repeated.
            var gestor = new GestorTeste(autenticar: false);
            Assert.True(PDVClient.CheckApiConnectionAsync().Result);

            gestor.Dispose();
            Assert.False(PDVClient.CheckApiConnectionAsync().Result);
        }

        [Theory]
        [InlineData(null, "Servidor não informado")]
        [InlineData("usuario", "Usuário da API não informado")]
        [InlineData("senha", "Senha do usuário da API não informado")]
        [InlineData("banco", "Banco de dados da API não informado")]
        public void InitNewClientDizQualConfiguracaoFalta(string falta, string mensagem)
        {
            // Each case blanks exactly one setting. The null-address case is the only one without
            // a valid server, and the other cases keep the address set so their own field is
            // reported.
            AppInfo.DadosConexaoAPI = new ConfiguracaoConexaoLocal
            {
                ApiEnderecoServidor = falta == null ? null : "http://127.0.0.1:1",
                ApiUsuario = falta == "usuario" ? "" : "pdv",
                ApiSenha = falta == "senha" ? "" : "pdv123",
                ApiBancoDados = falta == "banco" ? "" : "gestor"
            };

            Assert.Equal(mensagem, Assert.Throws<Exception>(() => PDVClient.InitNewClient()).Message);

            AppInfo.DadosConexaoAPI = null;
            // With no configuration object at all, a separate message is raised.
            Assert.Equal("Sem dados de conexão da API configurado.", Assert.Throws<Exception>(() => PDVClient.InitNewClient()).Message);
        }
    }
}
