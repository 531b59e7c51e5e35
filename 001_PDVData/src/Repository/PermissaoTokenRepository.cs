/*
 * Stores and reads permission token records in the movement database through Dapper, with each
 * method getting its connection from Conexao.GetConexaoMov(). RegistrarPermissaoToken inserts a
 * token together with its synchronization state and attempt count. A synchronization step can then
 * fetch the tokens whose state is in a given list with GetAllPermissaoTokenSincronizacao. It
 * writes each token's new state and error back with AtualizarSituacaoSincronizacao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Enum;
using PDV.Domain.Sistema;

namespace PDV.Data.Repository
{
    public class PermissaoTokenRepository : CoreRepository<PermissaoToken>
    {
        /// <summary>
        /// Each column alias equals a PermissaoToken property name, which lets Dapper map rows by
        /// name; the text has no FROM clause, so callers append the table and filter.
        /// </summary>
        private const string SQL_SELECT = @"
            SELECT id as Id, 
                   tipo as Tipo, 
                   objeto as Objeto, 
                   tipo_permissao as TipoPermissao, 
                   complemento as Complemento, 
                   motivo as Motivo, 
                   data as Data, 
                   hora as Hora, 
                   usuario_solicitante_id as UsuarioSolicitanteId, 
                   usuario_autorizacao_id as UsuarioAutorizacaoId,
                   sincronizacao_situacao as SincronizacaoSituacao, 
                   sincronizacao_erro as SincronizacaoErro,
                   sincronizacao_tentativas as SincronizacaoTentativas";
        private const string SQL_FILTRO_SITUACAO = @"
            sincronizacao_situacao in @ListSituacao";


        public void RegistrarPermissaoToken(PermissaoToken permissaoToken)
        {
            var conexao = Conexao.GetConexaoMov();

            var sql = @"
                INSERT INTO permissao_token (
                    id, 
                    tipo, 
                    objeto, 
                    tipo_permissao, 
                    complemento, 
                    motivo, 
                    data, 
                    hora, 
                    usuario_solicitante_id, 
                    usuario_autorizacao_id, 
                    sincronizacao_situacao, 
                    sincronizacao_tentativas)
                VALUES (
                    @Id, 
                    @Tipo, 
                    @Objeto, 
                    @TipoPermissao, 
                    @Complemento, 
                    @Motivo, 
                    @Data, 
                    @Hora, 
                    @UsuarioSolicitanteId, 
                    @UsuarioAutorizacaoId, 
                    @SincronizacaoSituacao, 
                    @SincronizacaoTentativas)";

            // Dapper binds every @Name to the same-named property of permissaoToken;
            // sincronizacao_erro is not in the column list, so it is left to the table's default.
            conexao.Execute(sql, permissaoToken);
        }

        public List<PermissaoToken> GetAllPermissaoTokenSincronizacao(List<SituacaoSincronizacaoPDV> situacao)
        {
            var sql = new StringBuilder();
            sql.AppendLine(SQL_SELECT);
            sql.AppendLine("FROM permissao_token");

            var filtro = new StringBuilder();

            var conexao = Conexao.GetConexaoMov();

            // One named placeholder per list entry, so three situations give "@Situacao0,
            // @Situacao1, @Situacao2" inside the IN clause.
            var paramValues = string.Join(", ", situacao.Select((_, index) => $"@Situacao{index}"));
            filtro.AppendLine("WHERE sincronizacao_situacao IN (" + paramValues + ")");

            sql.AppendLine(filtro.ToString());

            var query = sql.ToString();
            var parameters = new DynamicParameters();
            // Values are added under the same index-based names as the placeholders, so entry i of
            // the list always fills @Situacao{i}.
            for (var index = 0; index < situacao.Count; index++)
                parameters.Add($"@Situacao{index}", situacao[index]);

            // buffered: true reads every matching row into memory before the list is returned.
            return conexao.Query<PermissaoToken>(query, parameters, buffered: true).ToList();
        }

        public void AtualizarSituacaoSincronizacao(PermissaoToken registro)
        {
            var conexao = Conexao.GetConexaoMov();

            var sql = @"UPDATE permissao_token 
                        SET sincronizacao_situacao = @SincronizacaoSituacao, 
                            sincronizacao_erro = @SincronizacaoErro
                        WHERE id = @Id";

            // Zero affected rows means no row has this Id, and that case is reported to the caller
            // as an ApplicationException.
            if (conexao.Execute(sql, registro) == 0)
                throw new ApplicationException("Ocorreu um erro inesperado ao tentar atualizar a situacao de sincronizacao");
        }

    }
}
