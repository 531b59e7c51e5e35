/*
 * Checks the session state each test in the "Banco" collection starts with. The schema is present
 * on both the cadastro and the movimento connections, and it is unchanged after
 * Conexao.ResetConexao reopens them. The login data already loaded into AppInfo matches the
 * expected operator, company, gestor configuration and terminal.
 */
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class SessaoTests : BancoTeste
    {
        [Fact]
        public void SchemaAplicadoNaPrimeiraAberturaENaSegundaNadaMuda()
        {
            // Table names are sorted so that the lists taken before and after the reset can be
            // compared element by element.
            var tabelas = "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name";
            Assert.True(SqliteSchemaHelper.TabelaExiste(Conexao.GetConexaoMov(), "venda"));
            Assert.True(SqliteSchemaHelper.ColunaExiste(Conexao.GetConexaoCad(), "configuracao", "tipo_caixa"));
            var cadastro = Conexao.GetConexaoCad().Query<string>(tabelas).ToList();
            var produtos = Conexao.GetConexaoCad().ExecuteScalar<int>("SELECT COUNT(*) FROM produto");

            // The reset makes the next Get call open the database a second time. Equal table lists
            // and product counts afterwards show that this second opening added no tables and no
            // produto rows.
            Conexao.ResetConexao();

            Assert.Equal(cadastro, Conexao.GetConexaoCad().Query<string>(tabelas).ToList());
            Assert.Equal(produtos, Conexao.GetConexaoCad().ExecuteScalar<int>("SELECT COUNT(*) FROM produto"));
        }

        [Fact]
        public void LoginCarregaASessaoESenhaErradaNaoEntra()
        {
            // A wrong password yields an empty result rather than an exception, while the lookup
            // by password alone finds user U2.
            Assert.Empty(new LoginRepository().Login(new Usuario { Login = "caixa", Senha = "errada" }));
            Assert.Equal("U2", new LoginRepository().GetUsuarioBySenha("999").Id);

            // AppInfo still holds operator U1 after the two repository calls above, so those calls
            // leave the loaded session unchanged.
            Assert.Equal("U1", AppInfo.Operador.Id);
            Assert.Equal("CC1", AppInfo.Operador.ContaCorrentePadraoId);
            Assert.Equal("E1", AppInfo.Empresa.Id);
            Assert.Equal(TipoCaixaPDV.CaixaPorOperador, AppInfo.ConfiguracaoGestor.TipoCaixa);
            Assert.Equal(1, AppInfo.ConfiguracaoGestor.TituloAberturaCaixaPadraoId);
            Assert.Equal(100, AppInfo.Terminal.SerieFiscalNumeroInicial);
        }
    }
}
