/*
 * Fiscal rule row from table regra_fiscal: a description, a rule type, the way PIS/COFINS is
 * computed, and flags for ICMS, ICMS credit, ICMS ST, ICMS sharing, reporting a fiscal benefit,
 * hiding rates on the note and removing ICMS from the PIS/COFINS base.
 */
using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    /// <summary>
    /// TributoTipoMovSai points to rows of this table through ICMSRegraFiscalId and
    /// PISCOFINSRegraFiscalId.
    /// </summary>
    [Table("regra_fiscal")]
    public class RegraFiscal : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("tipo")]
        public TipoRegraFiscalPDV Tipo { get; set; }

        [Column("gerar_icms")]
        public bool GerarIcms { get; set; }

        [Column("gerar_credito_icms")]
        public bool GerarCreditoIcms { get; set; }

        [Column("gerar_icms_st")]
        public bool GerarIcmsSt { get; set; }

        [Column("tipo_calculo_pis_cofins")]
        public TipoCalculoPISCOFINSPDV TipoCalculoPisCofins { get; set; }

        [Column("gerar_partilha_icms")]
        public bool GerarPartilhaIcms { get; set; }

        [Column("ocultar_aliquotas_nf")]
        public bool OcultarAliquotasNf { get; set; }

        [Column("informar_beneficio_fiscal")]
        public bool InformarBeneficioFiscal { get; set; }

        [Column("descontar_icms_base_pis_cofins")]
        public bool DescontarIcmsBasePisCofins { get; set; }
    }
}
