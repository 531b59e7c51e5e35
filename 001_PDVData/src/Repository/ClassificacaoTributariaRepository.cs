/*
 * Reads rows of the classificacao_tributaria table through Dapper, using one shared SELECT that
 * aliases each snake_case column to a ClassificacaoTributaria property. Each method gets a
 * connection from Conexao.GetConexaoCad(), optionally appends a single WHERE clause, and passes
 * the filter value as a named parameter rather than splicing it into the SQL text. GetAll and
 * GetByCst return every matching row, and GetByCodigo returns only the first match or null.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Fiscal;
using System.Collections.Generic;
using System.Text;

namespace PDV.Data.Repository
{
    public class ClassificacaoTributariaRepository
    {
        /// <summary>
        /// Dapper maps result columns to properties by name, so each alias must match a property;
        /// if a property is renamed and its alias is not, that property stays at its default value.
        /// The query has no WHERE or ORDER BY, so filters are appended as text and row order is
        /// whatever the database returns.
        /// </summary>
        private const string SQL_BASE = @"
            SELECT
                codigo_classificacao_tributaria       AS CodigoClassificacaoTributaria,
                descricao_codigo_classificacao_tributaria AS DescricaoCodigoClassificacaoTributaria,
                codigo_situacao_tributaria            AS CodigoSituacaoTributaria,
                descricao_situacao_tributaria         AS DescricaoSituacaoTributaria,
                exige_tributacao                      AS ExigeTributacao,
                reducao_bc_cst                        AS ReducaoBcCst,
                reducao_aliquota                      AS ReducaoAliquota,
                transferencia_credito                 AS TransferenciaCredito,
                diferimento                           AS Diferimento,
                monofasica                            AS Monofasica,
                credito_presumido_ibs_zfm             AS CreditoPresumidoIbsZfm,
                ajuste_competencia                    AS AjusteCompetencia,
                percentual_reducao_ibs                AS PercentualReducaoIbs,
                percentual_reducao_cbs                AS PercentualReducaoCbs,
                tributacao_regular                    AS TributacaoRegular,
                credito_presumido                     AS CreditoPresumido,
                estorno_credito                       AS EstornoCredito,
                tributacao_monofasica_normal          AS TributacaoMonofasicaNormal,
                tributacao_monofasica_sujeita_retencao AS TributacaoMonofasicaSujeitaRetencao,
                tributacao_monofasica_retida_anteriormente AS TributacaoMonofasicaRetidaAnteriormente,
                tributacao_monofasica_combustivel_diferimento AS TributacaoMonofasicaCombustivelDiferimento,
                tipo_aliquota                         AS TipoAliquota,
                nfe                                   AS NFe,
                nfce                                  AS NFCe,
                cte                                   AS CTe,
                cteos                                 AS CTeOS,
                bpe                                   AS BPe,
                nf3e                                  AS NF3e,
                nfcom                                 AS NFCom,
                nfse                                  AS NFSe,
                bpe_tm                                AS BPeTM,
                bpe_ta                                AS BPeTA,
                nfag                                  AS NFAg,
                nfs_via                               AS NFSVia,
                nfabi                                 AS NFAbi,
                nfgas                                 AS NFGas,
                dere                                  AS DERE,
                numero_anexo                          AS NumeroAnexo,
                url_legislacao                        AS UrlLegislacao
            FROM classificacao_tributaria
        ";

        /// <summary>
        /// Each filter carries its own leading space and WHERE keyword, so at most one of them can
        /// follow SQL_BASE in a valid query.
        /// </summary>
        private const string FILTRO_POR_CODIGO = " WHERE codigo_classificacao_tributaria = @Codigo";
        private const string FILTRO_POR_CST = " WHERE codigo_situacao_tributaria = @Cst";

        public IEnumerable<ClassificacaoTributaria> GetAll()
        {
            var conexao = Conexao.GetConexaoCad();

            // Dapper's Query buffers by default, so the whole table is read into memory before
            // returning.
            var retorno = conexao.Query<ClassificacaoTributaria>(SQL_BASE);

            return retorno;
        }

        public ClassificacaoTributaria GetByCodigo(string codigoClassificacao)
        {
            var conexao = Conexao.GetConexaoCad();
            var sql = new StringBuilder();

            // AppendLine ends SQL_BASE with a line break, so the filter text starts on its own
            // line after FROM.
            sql.AppendLine(SQL_BASE);
            sql.AppendLine(FILTRO_POR_CODIGO);

            // The anonymous member Codigo binds to @Codigo. With no matching row the result is
            // null, and with several rows only the first, in unspecified order, is kept.
            var retorno = conexao.QueryFirstOrDefault<ClassificacaoTributaria>(sql.ToString(), new { Codigo = codigoClassificacao });

            return retorno;
        }

        public IEnumerable<ClassificacaoTributaria> GetByCst(string codigoSituacaoTributaria)
        {
            var conexao = Conexao.GetConexaoCad();
            var sql = new StringBuilder();

            sql.AppendLine(SQL_BASE);
            sql.AppendLine(FILTRO_POR_CST);

            // Many classifications can share one CST, so this returns all of them, possibly an
            // empty sequence.
            var retorno = conexao.Query<ClassificacaoTributaria>(sql.ToString(), new { Cst = codigoSituacaoTributaria });

            return retorno;
        }
    }
}
