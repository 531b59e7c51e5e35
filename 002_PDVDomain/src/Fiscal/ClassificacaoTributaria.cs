/*
 * Maps one row of the classificacao_tributaria table through data-annotation attributes. Each row
 * describes a tax classification code with its situation code, descriptive texts, behaviour flags,
 * IBS and CBS reduction percentages, and one boolean column per fiscal document model. The row is
 * identified by its string classification code rather than a numeric id. Every property is a plain
 * settable value with no logic of its own.
 */
using PDV.Domain.Core;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    [Table("classificacao_tributaria")]
    public class ClassificacaoTributaria : ModeloPDV
    {
        /// <summary>
        /// NotMapped keeps this off the table, so it is never loaded or saved and stays zero unless
        /// code sets it; lookups must go through the classification code.
        /// </summary>
        [NotMapped]
        public int Id { get; set; }

        /// <summary>
        /// The primary key is this string code, so two rows with the same code cannot both be
        /// stored.
        /// </summary>
        [Key]
        [Column("codigo_classificacao_tributaria")]
        public string CodigoClassificacaoTributaria { get; set; }

        [Column("descricao_codigo_classificacao_tributaria")]
        public string DescricaoCodigoClassificacaoTributaria { get; set; }

        /// <summary>
        /// The situation code is held as text alongside its description, not as the CSTIBSCBSNFePDV
        /// enum.
        /// </summary>
        [Column("codigo_situacao_tributaria")]
        public string CodigoSituacaoTributaria { get; set; }

        [Column("descricao_situacao_tributaria")]
        public string DescricaoSituacaoTributaria { get; set; }

        [Column("exige_tributacao")]
        public bool ExigeTributacao { get; set; }

        [Column("reducao_bc_cst")]
        public bool ReducaoBcCst { get; set; }

        [Column("reducao_aliquota")]
        public bool ReducaoAliquota { get; set; }

        [Column("transferencia_credito")]
        public bool TransferenciaCredito { get; set; }

        [Column("diferimento")]
        public bool Diferimento { get; set; }

        [Column("monofasica")]
        public bool Monofasica { get; set; }

        [Column("credito_presumido_ibs_zfm")]
        public bool CreditoPresumidoIbsZfm { get; set; }

        [Column("ajuste_competencia")]
        public bool AjusteCompetencia { get; set; }

        /// <summary>
        /// Reduction percentages are decimals with no range check here; values are stored as given.
        /// </summary>
        [Column("percentual_reducao_ibs")]
        public decimal PercentualReducaoIbs { get; set; }

        [Column("percentual_reducao_cbs")]
        public decimal PercentualReducaoCbs { get; set; }

        [Column("tributacao_regular")]
        public bool TributacaoRegular { get; set; }

        [Column("credito_presumido")]
        public bool CreditoPresumido { get; set; }

        [Column("estorno_credito")]
        public bool EstornoCredito { get; set; }

        [Column("tributacao_monofasica_normal")]
        public bool TributacaoMonofasicaNormal { get; set; }

        [Column("tributacao_monofasica_sujeita_retencao")]
        public bool TributacaoMonofasicaSujeitaRetencao { get; set; }

        [Column("tributacao_monofasica_retida_anteriormente")]
        public bool TributacaoMonofasicaRetidaAnteriormente { get; set; }

        [Column("tributacao_monofasica_combustivel_diferimento")]
        public bool TributacaoMonofasicaCombustivelDiferimento { get; set; }

        /// <summary>
        /// Free-text rate type; no enum constrains the values it may hold.
        /// </summary>
        [Column("tipo_aliquota")]
        public string TipoAliquota { get; set; }

        /// <summary>
        /// From here to DERE, each boolean column is named after one fiscal document model.
        /// </summary>
        [Column("nfe")]
        public bool NFe { get; set; }

        [Column("nfce")]
        public bool NFCe { get; set; }

        [Column("cte")]
        public bool CTe { get; set; }

        [Column("cteos")]
        public bool CTeOS { get; set; }

        [Column("bpe")]
        public bool BPe { get; set; }

        [Column("nf3e")]
        public bool NF3e { get; set; }

        [Column("nfcom")]
        public bool NFCom { get; set; }

        [Column("nfse")]
        public bool NFSe { get; set; }

        [Column("bpe_tm")]
        public bool BPeTM { get; set; }

        [Column("bpe_ta")]
        public bool BPeTA { get; set; }

        [Column("nfag")]
        public bool NFAg { get; set; }

        [Column("nfs_via")]
        public bool NFSVia { get; set; }

        [Column("nfabi")]
        public bool NFAbi { get; set; }

        [Column("nfgas")]
        public bool NFGas { get; set; }

        [Column("dere")]
        public bool DERE { get; set; }

        /// <summary>
        /// The annex number and legislation URL are kept as plain strings.
        /// </summary>
        [Column("numero_anexo")]
        public string NumeroAnexo { get; set; }

        [Column("url_legislacao")]
        public string UrlLegislacao { get; set; }
    }
}
