/*
 * Loads a single fiscal rule from regra_fiscal by id through Dapper, mapping each flag column to a
 * RegraFiscal property by its alias.
 */
using System.Data;
using PDV.Data.Core;
using Dapper;
using PDV.Data.Domain.Fiscal;

namespace PDV.Data.Repository
{
    public class RegraFiscalRepository
    {
        /// <summary>
        /// Column list for regra_fiscal with no WHERE. ocultar_aliquotas_nf is aliased without AS,
        /// which SQL accepts as an implicit alias.
        /// </summary>
        private const string SQL_QUERY = @"
                SELECT id,
                       descricao,
                       tipo,
                       gerar_icms as GerarIcms,
                       gerar_credito_icms as GerarCreditoIcms,
                       gerar_icms_st as GerarIcmsSt,
                       tipo_calculo_pis_cofins as TipoCalculoPisCofins,
                       gerar_partilha_icms as GerarPartilhaIcms,
                       ocultar_aliquotas_nf OcultarAliquotasNf,
                       informar_beneficio_fiscal as InformarBeneficioFiscal,
                       descontar_icms_base_pis_cofins as DescontarIcmsBasePisCofins
                  FROM regra_fiscal";
        /// <summary>
        /// Repeats the columns of SQL_QUERY inline with a filter on id. QueryFirstOrDefault returns
        /// the first matching row, or null when no rule has that id.
        /// </summary>
        public RegraFiscal GetById(string codigo)
        {
            IDbConnection conn = Conexao.GetConexaoCad();
            var sql = @"
                SELECT id,
                       descricao,
                       tipo,
                       gerar_icms as GerarIcms,
                       gerar_credito_icms as GerarCreditoIcms,
                       gerar_icms_st as GerarIcmsSt,
                       tipo_calculo_pis_cofins as TipoCalculoPisCofins,
                       gerar_partilha_icms as GerarPartilhaIcms,
                       ocultar_aliquotas_nf OcultarAliquotasNf,
                       informar_beneficio_fiscal as InformarBeneficioFiscal,
                       descontar_icms_base_pis_cofins as DescontarIcmsBasePisCofins
                  FROM regra_fiscal WHERE id = @Id";

            return conn.QueryFirstOrDefault<RegraFiscal>(sql, new { Id = codigo });
        }
    }
}
