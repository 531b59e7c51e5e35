/*
 * Reads companies from the empresa table through the connection from Conexao.GetConexaoCad. GetAll
 * returns every row, and GetById returns the row chosen by id.
 */
using System.Collections.Generic;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;

namespace PDV.Data.Repository    
{ 
    public class EmpresaRepository
    {
        /// <summary>
        /// The AS aliases give each snake_case column the name of the Empresa property it fills,
        /// which is how Dapper matches columns to properties.
        /// </summary>
        const string SQL_QUERY = @"
                SELECT 
                    id AS Id,
                    nome_fantasia AS NomeFantasia,
                    razao_social AS RazaoSocial,
                    cnpj_cpf AS CnpjCpf,
                    ie_rg AS IeRg,
                    cidade_id AS CidadeId,
                    regime_tributario AS RegimeTributario,
                    regime_especial_tributacao AS RegimeEspecialTributacao,
                    tipo_pessoa AS TipoPessoa,
                    logradouro AS Logradouro,
                    numero AS Numero,
                    cep AS Cep,
                    bairro AS Bairro,
                    uf AS Uf
                FROM empresa";

        public IEnumerable<Empresa> GetAll()
        {
            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_QUERY);
            // buffered: true reads every row into memory before the sequence is returned.
            return dbConnection.Query<Empresa>(sql.ToString(), buffered: true);
        }    

        public Empresa GetById(string id)
        {
            var dbConnection = Conexao.GetConexaoCad();
            // Repeats the SQL_QUERY column list with an id filter, so any change to the selected
            // columns must be made in both places.
            var sqlQueryEmpresa = @"
                SELECT 
                    id AS Id,
                    nome_fantasia AS NomeFantasia,
                    razao_social AS RazaoSocial,
                    cnpj_cpf AS CnpjCpf,
                    ie_rg AS IeRg,
                    cidade_id AS CidadeId,
                    regime_tributario AS RegimeTributario,
                    regime_especial_tributacao AS RegimeEspecialTributacao,
                    tipo_pessoa AS TipoPessoa,
                    logradouro AS Logradouro,
                    numero AS Numero,
                    cep AS Cep,
                    bairro AS Bairro,
                    uf AS Uf
                FROM empresa WHERE id = @id";
            // Returns the first matching row, or default when no empresa has this id.
            return dbConnection.QueryFirstOrDefault<Empresa>(sqlQueryEmpresa, new { id });
        }        


    }
}
