/*
 * Reads one checking account from SQLite by id through Dapper, including its PIX key and the id of
 * its linked bank API credential.
 */
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Financeiro;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Leitura SQLite da tabela conta_corrente.
    /// </summary>
    public class ContaCorrenteRepository
    {
        private const string SQL_SELECT = @"
            SELECT id AS Id,
                   descricao AS Descricao,
                   chave_pix AS ChavePix,
                   banco_api_credencial_id AS BancoApiCredencialId
            FROM conta_corrente";

        public ContaCorrente GetById(string id)
        {
            // A null or empty id returns null at once, and unlike the credential lookup no ativo
            // filter is applied.
            if (string.IsNullOrEmpty(id)) return null;
            var conn = Conexao.GetConexaoCad();
            const string sql = SQL_SELECT + " WHERE id = @Id";
            return conn.Query<ContaCorrente>(sql, new { Id = id }).FirstOrDefault();
        }
    }
}
