using System;
using System.IO;
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using PDV.Data.Repository;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// As conexões de Conexao são estáticas: os testes de banco não rodam em paralelo.
    /// </summary>
    [CollectionDefinition("Banco", DisableParallelization = true)]
    public class BancoCollection
    {
    }

    /// <summary>
    /// Cada teste começa com bancos vazios, o schema aplicado pela Conexao, o cadastro de exemplo
    /// carregado e a sessão (AppInfo) preenchida como o front end faz após o login.
    /// </summary>
    public abstract class BancoTeste : IDisposable
    {
        protected BancoTeste()
        {
            ApagarBancos();
            Conexao.GetConexaoCad().Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dados", "cadastro.sql")));
            CarregarSessao("caixa", "123");
        }

        protected static void ApagarBancos()
        {
            Conexao.ResetConexao();
            Directory.CreateDirectory(Conexao.GetDataBaseDirectory());
            foreach (var nome in new[] { Conexao.DB_CAD, Conexao.DB_MOV })
                File.Delete(Conexao.GetDataBasePath(nome));
        }

        protected static void CarregarSessao(string login, string senha)
        {
            AppInfo.Operador = new LoginRepository().Login(new Usuario { Login = login, Senha = senha }).Single();
            AppInfo.Empresa = new EmpresaRepository().GetAll().First();
            AppInfo.ConfiguracaoGestor = new ConfiguracaoRepository().BuscarConfiguracao(AppInfo.Empresa.Id);
            AppInfo.Terminal = new PDVTerminalRepository().GetById("1");
            AppInfo.ConfiguracaoTerminal = new ConfiguracaoTerminal { AmbienteHomologacao = true };
        }

        public void Dispose()
        {
            Conexao.ResetConexao();
        }
    }
}
