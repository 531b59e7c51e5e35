/*
 * Loads one terminal record from the pdv_terminal table by its id, using Dapper to map the row
 * onto TerminalPDV.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Sistema;

namespace PDV.Data.Repository
{
    public class PDVTerminalRepository
    {
        /// <summary>
        /// Aliases map snake_case columns to TerminalPDV properties; id and descricao rely on
        /// Dapper's case-insensitive name matching.
        /// </summary>
        private const string SQL_QUERY = @"
                SELECT id,
                       serie_fiscal_id as SerieFiscalId,
                       descricao,
                       numero_pdv as NumeroPDV,
                       permitir_orcamento as PermitirOrcamento,
                       serie_fiscal_numero_inicial as SerieFiscalNumeroInicial,
                       serie_fiscal_serie as SerieFiscalSerie,
                       serie_fiscal_modelo as SerieFiscalModelo
                  FROM pdv_terminal
                ";

        public TerminalPDV GetById(string codigo)
        {
            var conn = Conexao.GetConexaoCad();
            var sql = SQL_QUERY + @" WHERE id = @Id";
            // The id is passed as a bound parameter, and the result is null when no row matches.
            return conn.QueryFirstOrDefault<TerminalPDV>(sql, new { Id = codigo });
        }
    }
}
