/*
 * Stores, in table tributo_tipo_mov_sai, the tax setup under one TributoTipoMov. Besides a UF, a
 * model and a company id, each row holds CST codes for ICMS, PIS, COFINS and IPI, a CFOP, ICMS
 * rates, base reductions and differential PIS/COFINS rates.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    [Table("tributo_tipo_mov_sai")]
    public class TributoTipoMovSai : Core.ModeloPDV
    {
        /// <summary>
        /// Parent TributoTipoMov id; from there the chain leads to a Tributo and a
        /// TipoMovimentacao.
        /// </summary>
        [Column("tributo_tipo_mov_id")]
        public string TributoTipoMovId { get; set; }

        [Column("uf")]
        public string UF { get; set; }

        [Column("cst_icms")]
        public string CSTICMS { get; set; }

        [Column("cst_pis")]
        public string CSTPIS { get; set; }

        [Column("aliq_pis_dif")]
        public decimal AliquotaPISDIF { get; set; }

        [Column("cst_cofins")]
        public string CSTCOFINS { get; set; }

        [Column("aliq_cofins_dif")]
        public decimal AliquotaCOFINSDIF { get; set; }

        [Column("cst_ipi")]
        public string CSTIPI { get; set; }

        [Column("cfop")]
        public string CFOP { get; set; }

        [Column("modelo")]
        public string Modelo { get; set; }

        [Column("aliquota_icms")]
        public decimal AliquotaICMS { get; set; }

        [Column("aliquota_icms_interno")]
        public decimal AliquotaICMSInterno { get; set; }

        [Column("reducao_bc_icms")]
        public decimal ReducaoBCICMS { get; set; }

        [Column("reducao_bc_icms_st")]
        public decimal ReducaoBCICMSST { get; set; }

        /// <summary>
        /// Points to a RegraFiscal row for ICMS; the next field makes the same kind of link for
        /// PIS/COFINS.
        /// </summary>
        [Column("icms_regra_fiscal_id")]
        public string ICMSRegraFiscalId { get; set; }

        [Column("piscofins_regra_fiscal_id")]
        public string PISCOFINSRegraFiscalId { get; set; }

        [Column("aliquota_icms_interestadual")]
        public decimal AliquotaICMSInterestadual { get; set; }

        /// <summary>
        /// Column aliquota_icms_uf_dest maps to a property named for the internal ICMS rate of the
        /// destination UF.
        /// </summary>
        [Column("aliquota_icms_uf_dest")]
        public decimal AliquotaICMSInternaUFDestino { get; set; }

        [Column("empresa_id")]
        public string EmpresaId { get; set; }
    }
}
