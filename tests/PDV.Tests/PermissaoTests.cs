/*
 * Tests PermissaoController's access checks against group permissions in the shared test database,
 * using either a login and password or a card code alone. The seeded data lets "gerente" with
 * "999" delete on CancelarItem, while "caixa" with "123" may not. A theory inserts a row for group
 * G1 with exactly one flag set and checks that only that permission type passes. The last test
 * checks that PermissaoTokenRepository returns tokens by sync state and drops them once they are
 * marked as synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDV.Data.Controllers;
using PDV.Data.Core;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using PDV.Domain.Sistema;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class PermissaoTests : BancoTeste
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own controller.
        /// </summary>
        private readonly PermissaoController _permissao = new PermissaoController();

        [Fact]
        public void ValidarPermissaoPorLoginOuCartao()
        {
            Assert.True(_permissao.ValidarPermissao("gerente", "999", "CancelarItem", TipoPermissaoPDV.Excluir));
            // The card check takes no login, so "999" alone grants the same right as the gerente
            // login with that password.
            Assert.True(_permissao.ValidarPermissaoCartao("999", "CancelarItem", TipoPermissaoPDV.Excluir));
            Assert.False(_permissao.ValidarPermissao("caixa", "123", "CancelarItem", TipoPermissaoPDV.Excluir));
        }

        [Theory]
        [InlineData(TipoPermissaoPDV.Alterar, 1, 0, 0, 0, 0)]
        [InlineData(TipoPermissaoPDV.Incluir, 0, 1, 0, 0, 0)]
        [InlineData(TipoPermissaoPDV.Excluir, 0, 0, 1, 0, 0)]
        [InlineData(TipoPermissaoPDV.Liberar, 0, 0, 0, 1, 0)]
        [InlineData(TipoPermissaoPDV.Confirmar, 0, 0, 0, 0, 1)]
        public void ConcedeSoOTipoMarcado(TipoPermissaoPDV tipo, int alterar, int incluir, int excluir, int liberar, int confirmar)
        {
            // Inserts permission GP9 on object "Teste" for group G1 with one flag set to 1. The
            // assertions rely on "caixa" with "123" belonging to G1.
            Dapper.SqlMapper.Execute(Conexao.GetConexaoCad(), @"INSERT INTO grupo_usuario_permissao (id, grupo_usuario_id, tipo, objeto, alterar, incluir, excluir, liberar, confirmar)
                VALUES ('GP9', 'G1', 'PDV', 'Teste', @alterar, @incluir, @excluir, @liberar, @confirmar)", new { alterar, incluir, excluir, liberar, confirmar });

            // Goes through every member of the enum, including the marked one, so it checks that
            // the marked type is granted and every other type is denied for both kinds of check.
            foreach (var outro in Enum.GetValues<TipoPermissaoPDV>())
            {
                Assert.Equal(outro == tipo, _permissao.ValidarPermissao("caixa", "123", "Teste", outro));
                Assert.Equal(outro == tipo, _permissao.ValidarPermissaoCartao("123", "Teste", outro));
            }
        }

        [Fact]
        public void NegaSenhaErradaOuObjetoDesconhecido()
        {
            Assert.False(_permissao.ValidarPermissao("gerente", "errada", "CancelarItem", TipoPermissaoPDV.Excluir));
            Assert.False(_permissao.ValidarPermissaoCartao("errada", "CancelarItem", TipoPermissaoPDV.Excluir));
            // Object names are matched with exact case, so "cancelaritem" is denied even with a
            // valid password.
            Assert.False(_permissao.ValidarPermissao("gerente", "999", "cancelaritem", TipoPermissaoPDV.Excluir));
            Assert.False(_permissao.ValidarPermissaoCartao("999", "Outro", TipoPermissaoPDV.Excluir));
        }

        /// <summary>
        /// Stores three tokens in different sync states. A query for unsynced and failed tokens
        /// must return just the first two with their fields intact. After the first is marked as
        /// synced, only the failed one remains.
        /// </summary>
        [Fact]
        public void RegistrarTokenEListarOsAEnviar()
        {
            var repo = new PermissaoTokenRepository();
            PermissaoToken Token(SituacaoSincronizacaoPDV situacao) => new PermissaoToken
            {
                Id = Guid.NewGuid().ToString(), Tipo = "PDV", Objeto = "CancelarItem", TipoPermissao = TipoPermissaoPDV.Excluir.ToString(),
                Motivo = "Item errado", Data = DateTime.Today, Hora = "10:00", UsuarioSolicitanteId = "U1", UsuarioAutorizacaoId = "U2",
                SincronizacaoSituacao = situacao,
            };
            var pendente = Token(SituacaoSincronizacaoPDV.NaoSincronizado);
            var comErro = Token(SituacaoSincronizacaoPDV.Erro);
            repo.RegistrarPermissaoToken(pendente);
            repo.RegistrarPermissaoToken(comErro);
            repo.RegistrarPermissaoToken(Token(SituacaoSincronizacaoPDV.Sincronizado));

            var aEnviar = repo.GetAllPermissaoTokenSincronizacao(new List<SituacaoSincronizacaoPDV> { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro });

            // Both sides are sorted because the repository's return order is not part of what is
            // checked.
            Assert.Equal(new[] { pendente.Id, comErro.Id }.OrderBy(x => x), aEnviar.Select(t => t.Id).OrderBy(x => x));
            var lido = aEnviar.Single(t => t.Id == pendente.Id);
            // TipoPermissao is stored as the enum name, so it reads back as "Excluir". Data is
            // compared with DateTime.Today, so the date must come back with no time part.
            Assert.Equal(("CancelarItem", "Excluir", "U2", DateTime.Today), (lido.Objeto, lido.TipoPermissao, lido.UsuarioAutorizacaoId, lido.Data));

            pendente.SincronizacaoSituacao = SituacaoSincronizacaoPDV.Sincronizado;
            repo.AtualizarSituacaoSincronizacao(pendente);
            Assert.Equal(comErro.Id, repo.GetAllPermissaoTokenSincronizacao(new List<SituacaoSincronizacaoPDV> { SituacaoSincronizacaoPDV.NaoSincronizado, SituacaoSincronizacaoPDV.Erro }).Single().Id);
        }
    }
}
