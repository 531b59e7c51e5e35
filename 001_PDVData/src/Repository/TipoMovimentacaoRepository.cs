/*
 * Looks up one tipo_movimentacao row on the connection from Conexao.GetConexaoCad, either by id or
 * by codigo_interno. Dapper maps mensagem_fiscal_id and nfe_natureza_operacao onto
 * TipoMovimentacao through the column aliases. Both lookups select the same columns and differ
 * only in their WHERE clause.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Fiscal;

namespace PDV.Data.Repository
{
    public class TipoMovimentacaoRepository
    {
        private const string SQL_QUERY = @"
              SELECT id,
                   descricao,
                   mensagem_fiscal_id as MensagemFiscalId,
                   nfe_natureza_operacao as NFeNaturezaOperacao
              FROM tipo_movimentacao";

        /// <summary>
        /// Recupera o tipo de movimentação pelo Id
        /// </summary>
        public TipoMovimentacao GetById(string codigo)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
              SELECT id,
                   descricao,
                   mensagem_fiscal_id as MensagemFiscalId,
                   nfe_natureza_operacao as NFeNaturezaOperacao
              FROM tipo_movimentacao WHERE id = @Id";
            // QueryFirstOrDefault returns the type's default value when no row has this id.
            return conn.QueryFirstOrDefault<TipoMovimentacao>(
               sql,
               new { Id = codigo }
            );
        }

        /// <summary>
        /// Gives the same result shape as GetById. If codigo_interno repeats, the first row
        /// returned is used; if nothing matches, the default value is returned.
        /// </summary>
        public TipoMovimentacao GetByCodigoInterno(string codigoInterno)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
              SELECT id,
                   descricao,
                   mensagem_fiscal_id as MensagemFiscalId,
                   nfe_natureza_operacao as NFeNaturezaOperacao
              FROM tipo_movimentacao WHERE codigo_interno = @CodigoInterno";
            return conn.QueryFirstOrDefault<TipoMovimentacao>(
               sql,
               new { CodigoInterno = codigoInterno }
            );
        }
    }
}
