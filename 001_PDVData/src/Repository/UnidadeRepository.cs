/*
 * Fetches one unidade row by id from the Conexao.GetConexaoCad connection and maps id, descricao
 * and sigla onto Unidade. QueryFirstOrDefault gives the default value when the id is not found.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain;

namespace PDV.Data.Repository
{
    public class UnidadeRepository
    {
        private const string SQL_UNIDADE = @"
            SELECT id, descricao, sigla from unidade";

        public Unidade GetById(string codigo)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
            SELECT id, descricao, sigla from unidade WHERE id = @Id";
            return conn.QueryFirstOrDefault<Unidade>(
               sql,
               new { Id = codigo }
            );
        }
    }
}
