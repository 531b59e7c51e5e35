/*
 * Looks up one active bank API credential in SQLite by id, with Dapper mapping the aliased columns
 * onto BancoApiCredencial.
 */
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Financeiro;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Leitura SQLite da tabela banco_api_credencial.
    /// </summary>
    public class BancoApiCredencialRepository
    {
        private const string SQL_SELECT = @"
            SELECT id AS Id,
                   empresa_id AS EmpresaId,
                   banco AS Banco,
                   apelido AS Apelido,
                   ambiente AS Ambiente,
                   client_id AS ClientId,
                   client_secret_protegido AS ClientSecretProtegido,
                   ativo AS Ativo
            FROM banco_api_credencial";

        public BancoApiCredencial GetById(string id)
        {
            // Sem id: nada a resolver.
            if (string.IsNullOrEmpty(id)) return null;
            var conn = Conexao.GetConexaoCad();
            // Because of the ativo = 1 filter, an inactive credential returns null just as a
            // missing id does, so callers cannot tell the two cases apart.
            const string sql = SQL_SELECT + " WHERE id = @Id AND ativo = 1";
            return conn.Query<BancoApiCredencial>(sql, new { Id = id }).FirstOrDefault();
        }
    }
}
