/*
 * Looks up rows of the estado table through Dapper, aliasing aliq_ibs to AliquotaIBS and appending
 * a UF or id WHERE clause to one shared SELECT.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain;
using System.Collections.Generic;
using System.Text;

namespace PDV.Data.Repository
{
    public class EstadoRepository
    {
        private const string SQL_ESTADO =   @"SELECT id, uf, nome, aliq_ibs AS AliquotaIBS FROM estado";

        private const string FILTRO_ESTADO_UF = " WHERE uf = @Uf";
        private const string FILTRO_ESTADO_ID = " WHERE id = @Id";
        
        public IEnumerable<Estado> GetEstadosUF(string uf)
        {
            // A null or empty UF short-circuits to an empty list without touching the database.
            if (!string.IsNullOrEmpty(uf))
            {
                var conexao = Conexao.GetConexaoCad();
                var sql = new StringBuilder();

                sql.AppendLine(SQL_ESTADO);
                sql.AppendLine(FILTRO_ESTADO_UF);

                var _params = new { Uf = uf, uf = uf ?? "" };

                // Every row sharing the UF is returned here, whereas GetByUF keeps only the first.
                var retorno = conexao.Query<Estado>(sql.ToString(), _params);

                return retorno;
            }
            return new List<Estado>();
        }

        public Estado GetByUF(string uf)
        {
            // Unlike GetEstadosUF, an empty UF yields null here rather than an empty result.
            if (string.IsNullOrEmpty(uf))
                return null;
            var conexao = Conexao.GetConexaoCad();
            var sql = new StringBuilder();

            sql.AppendLine(SQL_ESTADO);
            sql.AppendLine(FILTRO_ESTADO_UF);
          
            var _params = new { Uf = uf };

            var retorno = conexao.QueryFirstOrDefault<Estado>(sql.ToString(), _params);

            return retorno;
        }

        public Estado GetById(string id)
        {
            var conexao = Conexao.GetConexaoCad();
            var sql = new StringBuilder();

            sql.AppendLine(SQL_ESTADO);
            sql.AppendLine(FILTRO_ESTADO_ID);

            // A null id becomes an empty string, so the query still runs and returns null unless
            // some row has an empty id.
            var _params = new { Id = id ?? ""};

            var retorno = conexao.QueryFirstOrDefault<Estado>(sql.ToString(), _params);

            return retorno;
        }
    }
}
