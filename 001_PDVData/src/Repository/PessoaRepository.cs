/*
 * Looks up people (rows of the pessoa table) through Dapper on the connection from
 * Conexao.GetConexaoCad. Every query starts from the column list in SQL_PESSOA and appends its own
 * WHERE clause. The single-record lookups return null for a null or empty key without touching the
 * database, and also return null when no row matches.
 */
using Dapper;
using PDV.Data.Domain;
using PDV.Data.Core;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PDV.Data.Repository
{
    public class PessoaRepository
    {
        /// <summary>
        /// Aliases each snake_case column to a Pessoa property so Dapper can map it by name. The
        /// list has no WHERE, so callers must append a complete clause after it.
        /// </summary>
        private const string SQL_PESSOA = @"SELECT id as Id, razao_social as RazaoSocial, nome_fantasia as NomeFantasia, 
            tipo_pessoa as TipoPessoa, cnpj_cpf as CnpjCpf, ie_rg as IeRg, logradouro as Logradouro, numero as Numero,
            complemento as Complemento, bairro as Bairro, cep as CEP, uf as UF, cidade_id as CidadeId, codigo_pais as CodigoPais,
            tipo_pessoa as TipoPessoa
            FROM pessoa";

        private const string FILTRO_PADRAO_CLIENTE = "WHERE cliente = 1 ";

        public IEnumerable<Pessoa> GetAllPessoas()
        {
            return Conexao.GetConexaoCad().Query<Pessoa>(SQL_PESSOA);
        }

        public IEnumerable<Pessoa> GetAllPessoasByFilter(string value)
        {
            IDbConnection conn = Conexao.GetConexaoCad();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PESSOA);
            // One parameter is shared by all three columns, so a row matches if any of the
            // document, legal name or trade name contains the text.
            var filtro = @"WHERE(cnpj_cpf like @FiltroLike ) OR 
                                      (razao_social like @FiltroLike ) OR 
                                     (nome_fantasia like@FiltroLike )";
            sql.AppendLine(filtro);

            // The value is wrapped for a substring match, so "123" becomes "%123%". A null value
            // becomes "%%", which matches every non-null column.
            return conn.Query<Pessoa>(sql.ToString(), new { FiltroLike = "%" + value + "%" });
        }

        /// <summary>
        /// The text of filtro is appended verbatim, so the caller must pass a full clause that
        /// begins with WHERE. With null or empty filtro, every row of pessoa is returned.
        /// </summary>
        public IEnumerable<Pessoa> GetAllClientes(string filtro)
        {
            IDbConnection conn = Conexao.GetConexaoCad();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PESSOA);

            if (!string.IsNullOrEmpty(filtro))
            {
                sql.Append(filtro);
            }

            return conn.Query<Pessoa>(sql.ToString());
        }

        public Pessoa GetPessoaById(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                IDbConnection conn = Conexao.GetConexaoCad();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(SQL_PESSOA);

                var filtro = " WHERE id = @Id";
                sql.AppendLine(filtro);

                // FirstOrDefault returns only the first row, or null when the id matches nothing.
                return conn.Query<Pessoa>(sql.ToString(), new { Id = id }).FirstOrDefault();
            }
            else
                return null;
        }

        public Pessoa GetPessoaByCodigoInterno(string codigoInterno)
        {
            if (!string.IsNullOrEmpty(codigoInterno))
            {
                IDbConnection conn = Conexao.GetConexaoCad();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(SQL_PESSOA);

                // Filters on codigo_interno even though that column is not in the select list, so
                // the returned Pessoa carries no internal code.
                var filtro = " WHERE codigo_interno = @CodigoInterno";
                sql.AppendLine(filtro);

                return conn.Query<Pessoa>(sql.ToString(), new { CodigoInterno = codigoInterno }).FirstOrDefault();
            }
            else
                return null;
        }
    }
}
