/*
 * Reads one NCM row by codigo from the ncm table through Conexao.GetConexaoCad, aliasing each
 * column to its NCM property.
 */
using PDV.Data.Core;
using PDV.Domain.Fiscal;
using Dapper;

namespace PDV.Data.Repository
{
    public class NCMRepository
    {
        /// <summary>
        /// Holds the same column list as GetByCodigo. GetByCodigo carries its own copy, so a column
        /// change here does not reach it.
        /// </summary>
        const string SQL_QUERY = @"
                SELECT
                    id AS id,
                    codigo AS Codigo,
                    ex AS Ex,
                    tipo AS Tipo,
                    descricao AS Descricao,
                    imp_federal AS ImpFederal,
                    imp_importado AS ImpImportado,
                    imp_estadual AS ImpEstadual,
                    imp_municipal AS ImpMunicipal,
                    dt_inicial AS DataInicial,
                    dt_final AS DataFinal,
                    chave AS Chave,
                    versao AS Versao
                FROM
                    ncm
                ";

        public NCM GetByCodigo(string codigo)
        {
            var dbConnection = Conexao.GetConexaoCad();
            
            // dt_inicial and dt_final map to DataInicial and DataFinal, names that differ from the
            // column stems, so Dapper needs these aliases to fill them.
            var sqlQueryGetByCodigo = @"
                SELECT
                    id AS id,
                    codigo AS Codigo,
                    ex AS Ex,
                    tipo AS Tipo,
                    descricao AS Descricao,
                    imp_federal AS ImpFederal,
                    imp_importado AS ImpImportado,
                    imp_estadual AS ImpEstadual,
                    imp_municipal AS ImpMunicipal,
                    dt_inicial AS DataInicial,
                    dt_final AS DataFinal,
                    chave AS Chave,
                    versao AS Versao
                FROM
                    ncm
                 WHERE codigo = @Codigo";

            // Returns the first row with this codigo, or default when there is none. Rows that
            // share a codigo are not told apart, so the database order decides which one comes
            // first.
            return dbConnection.QueryFirstOrDefault<NCM>(
               sqlQueryGetByCodigo, new { Codigo = codigo });
        }       
    }
}
