/*
 * Reads tax rules from the connection given by Conexao.GetConexaoCad, with Dapper mapping columns
 * onto TributoTipoMov and TributoTipoMovSai through SQL aliases. GetById returns one
 * tributo_tipo_mov row by its key. GetTributoTipoMov works in two steps. It first finds the
 * tributo_tipo_mov row that links a tributo to a tipo_movimentacao. It then uses that row's Id to
 * choose the most specific tributo_tipo_mov_sai rule for the company held in AppInfo.Empresa.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Fiscal;
using System.Linq;

namespace PDV.Data.Repository
{
    public class TributoTipoMovRepository
    {
        private const string SQL_QUERY = @"
                SELECT id,
                    tipo_movimentacao_id as TipoMovimentacaoId,
                    tributo_id as TributoId
                FROM tributo_tipo_mov";

        private const string SQL_QUERY_TIPO_MOV_SAIDA = @"
                SELECT id,
                       tributo_tipo_mov_id as TributoTipoMovId,
                       uf as UF,
                       cst_icms as CSTICMS,
                       cst_pis as CSTPIS,
                       aliq_pis_dif as AliquotaPISDIF,
                       cst_cofins as CSTCOFINS,
                       aliq_cofins_dif as AliquotaCOFINSDIF,
                       cst_ipi as CSTIPI,
                       cfop as CFOP,
                       modelo as Modelo,
                       aliquota_icms as AliquotaICMS,
                       aliquota_icms_interno as AliquotaICMSInterno,
                       reducao_bc_icms as ReducaoBCICMS,
                       reducao_bc_icms_st as ReducaoBCICMSST,
                       icms_regra_fiscal_id as ICMSRegraFiscalId,
                       piscofins_regra_fiscal_id as PISCOFINSRegraFiscalId,
                       aliquota_icms_interestadual as AliquotaICMSInterestadual,
                       aliquota_icms_uf_dest as AliquotaICMSInternaUFDestino,
                       empresa_id as EmpresaId
                 FROM tributo_tipo_mov_sai";

        /// <summary>
        /// Recupera o tributo através do ID
        /// </summary>
        public TributoTipoMov GetById(string codigo)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
                SELECT id,
                    tipo_movimentacao_id as TipoMovimentacaoId,
                    tributo_id as TributoId
                FROM tributo_tipo_mov WHERE id = @Id";
            // QueryFirstOrDefault gives the default value when no tributo_tipo_mov has this id.
            return conn.QueryFirstOrDefault<TributoTipoMov>(
                sql,
                new { Id = codigo }
            );
        }

        /// <summary>
        /// Both ids are needed to reach the output rule. The answer also depends on the UF and Id
        /// of AppInfo.Empresa, so the same pair of ids can give different rules for different
        /// companies. Returns the first rule after the ordering, or the default when none passes
        /// the filter.
        /// </summary>
        public TributoTipoMovSai GetTributoTipoMov(string tributoId, string tipoMovimentacaoId)
        {
            var conn = Conexao.GetConexaoCad();
            const string sql = @"
                SELECT id,
                    tipo_movimentacao_id as TipoMovimentacaoId,
                    tributo_id as TributoId
                FROM tributo_tipo_mov WHERE tipo_movimentacao_id = @TipoMovimentacaoId and tributo_id = @TributoId";

            // The parameters are bound by name, so the swapped order of tributoId and
            // tipoMovimentacaoId in the signature does not matter. If the pair appears more than
            // once, FirstOrDefault takes the first row the query returns.
            var tribMov = conn.Query<TributoTipoMov>(
                sql,
                new { TipoMovimentacaoId = tipoMovimentacaoId, TributoId = tributoId }
            ).FirstOrDefault();

            // A blank or null uf, modelo or empresa_id acts as a wildcard, so generic rules match
            // alongside specific ones; another company's rules never match.
            const string sqlTrib = @"
                SELECT id,
                       tributo_tipo_mov_id as TributoTipoMovId,
                       uf as UF,
                       cst_icms as CSTICMS,
                       cst_pis as CSTPIS,
                       aliq_pis_dif as AliquotaPISDIF,
                       cst_cofins as CSTCOFINS,
                       aliq_cofins_dif as AliquotaCOFINSDIF,
                       cst_ipi as CSTIPI,
                       cfop as CFOP,
                       modelo as Modelo,
                       aliquota_icms as AliquotaICMS,
                       aliquota_icms_interno as AliquotaICMSInterno,
                       reducao_bc_icms as ReducaoBCICMS,
                       reducao_bc_icms_st as ReducaoBCICMSST,
                       icms_regra_fiscal_id as ICMSRegraFiscalId,
                       piscofins_regra_fiscal_id as PISCOFINSRegraFiscalId,
                       aliquota_icms_interestadual as AliquotaICMSInterestadual,
                       aliquota_icms_uf_dest as AliquotaICMSInternaUFDestino,
                       empresa_id as EmpresaId
                 FROM tributo_tipo_mov_sai 
                WHERE 
                    tributo_tipo_mov_id = @TributoTipoMovId
                AND
                    (tributo_tipo_mov_sai.uf = @UF or tributo_tipo_mov_sai.uf = '' or tributo_tipo_mov_sai.uf is null)
                AND
                    (tributo_tipo_mov_sai.modelo = @Modelo or tributo_tipo_mov_sai.modelo = '' or tributo_tipo_mov_sai.modelo is null)
                AND
                    (tributo_tipo_mov_sai.empresa_id = @EmpresaId or tributo_tipo_mov_sai.empresa_id = '' or tributo_tipo_mov_sai.empresa_id is null)
                order by uf desc, modelo desc, empresa_id desc
                ";
            // Modelo is always the literal "65", so only rules with that modelo or a blank one can
            // match. The descending sort compares uf first, then modelo, then empresa_id. A
            // non-empty value sorts ahead of '' in that order. Example: for a company in SP, the
            // rules (uf 'SP', modelo '') and (uf '', modelo '65') both pass the filter. Because uf
            // is compared first, the 'SP' rule is returned, even though the other rule matches
            // modelo exactly.
            return conn.Query<TributoTipoMovSai>(
                sqlTrib,
                new
                {
                    TributoTipoMovId = tribMov.Id,
                    UF = AppInfo.Empresa.UF,
                    Modelo = "65",
                    EmpresaId = AppInfo.Empresa.Id
                }
            ).FirstOrDefault();
        }
    }
}
