/*
 * Fetches one tributo row by id from the Conexao.GetConexaoCad connection and maps id and
 * descricao onto Tributo. When nothing matches, QueryFirstOrDefault yields the default value.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Fiscal;

namespace PDV.Data.Repository
{
    public class TributoRepository
    {
        private const string SQL_TRIBUTO = @"
            SELECT id, descricao from tributo";

        public Tributo GetById(string codigo)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
            SELECT id, descricao from tributo WHERE id = @Id";
            return conn.QueryFirstOrDefault<Tributo>(
               sql,
               new { Id = codigo }
            );
        }
    }
}
