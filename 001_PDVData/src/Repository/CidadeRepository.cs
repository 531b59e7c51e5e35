using Dapper;
using PDV.Data.Core;
using PDV.Domain.Sistema;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Reads cities from the local registry database.
    /// </summary>
    public class CidadeRepository
    {
        private const string SQL_CIDADE = @"SELECT id, nome, codigo_ibge AS CodigoIbge, uf FROM cidade WHERE id = @Id";

        /// <summary>
        /// A null or empty id returns null, and so does an unknown id.
        /// </summary>
        public Cidade GetById(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            var conexao = Conexao.GetConexaoCad();
            return conexao.QueryFirstOrDefault<Cidade>(SQL_CIDADE, new { Id = id });
        }
    }
}
