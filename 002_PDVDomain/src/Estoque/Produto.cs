using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Estoque
{
    /// <summary>
    /// Essa classe guarda os dados referente ao produto sem os flags de NFI e NFC
    /// assim diferente completalmente da classe produtoLoja
    /// </summary>
    [Table("produto")]
    public class Produto : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// ValorAtacado replaces ValorVenda only when the quantity reaches QuantidadeAtacado; that
        /// rule lives outside this class.
        /// </summary>
        [Column("valor_venda")]
        public decimal ValorVenda { get; set; }

        [Column("atacado_quantidade")]
        public decimal QuantidadeAtacado { get; set; }

        [Column("atacado_valor")]
        public decimal ValorAtacado { get; set; }

        [Column("inativo")]
        public bool Inativo { get; set; }

        /// <summary>
        /// NCM and CEST are stored as plain strings, not as links to the NCM entity.
        /// </summary>
        [Column("ncm")]
        public string NCM { get; set; }

        [Column("cest")]
        public string CEST { get; set; }

        [Column("imagem_id")]
        public string ImagemId { get; set; }

        [Column("codigo_unidade")]
        public string CodigoUnidade { get; set; }

        [Column("codigo_interno")]
        public int CodigoInterno { get; set; }

        /// <summary>
        /// Main barcode. Any extra barcodes are kept in ProdutoReferencia rows.
        /// </summary>
        [Column("codigo_barra")]
        public string CodigoBarra { get; set; }

        /// <summary>
        /// O codigo referência cadastrado no backoffice que pode ser o codigo de referencercia do fornecedor
        /// ou qualquer codigo que serpe para encontrar o produto no pdv
        /// assim sendo eu posso ter mais de 1 codigo de barra para este codigo de referencia
        /// ecebemos do backoffice
        /// </summary>
        [Column("codigo_referencia")]
        public string CodigoReferencia { get; set; }

        /// <summary>
        /// Both Unidade and CodigoUnidade are stored, so the two can disagree.
        /// </summary>
        [Column("unidade")]
        public string Unidade { get; set; }

        [Column("tributo_id")]
        public string TributoId { get; set; }

        #region Campos de controle do combusvivel

        [Column("anp_codigo")]
        public string CodigoANP { get; set; }

        [Column("anp_descricao")]
        public string DescricaoANP { get; set; }

        [Column("percentual_glp")]
        public decimal PercentualGlp { get; set; }

        [Column("percentual_gnn")]
        public decimal PercentualGnn { get; set; }

        [Column("percentual_gni")]
        public decimal PercentualGni { get; set; }

        [Column("valor_partida")]
        public decimal ValorPartida { get; set; }

        [Column("aliq_adrem_icms_ret")]
        public decimal AliquotaAdRemICMSRet { get; set; }
        #endregion

        #region Campos do NFi exclusivos

        [Column("peso_bruto")]
        public decimal PesoBruto { get; set; }

        [Column("peso_liquido")]
        public decimal PesoLiquido { get; set; }
        #endregion

        #region CAMPOS DA NFE
        /// <summary>
        /// Campo de uso exclusivo para Localidades onde a Aliq ICMS Interna é 
        /// diferente de Aliq Padrão 12%. Informar com 2 casas decimais.
        /// </summary>
        [Column("aliquota_interna")]
        public decimal AliquotaInterna { get; set; }

        [Column("percentual_mva")]
        public decimal PercentualMVA { get; set; }

        [Column("aliq_pis_dif")]
        public decimal AliqPisDif { get; set; }

        [Column("aliq_cofins_dif")]
        public decimal AliqCofinsDif { get; set; }
        #endregion

        #region balança
        [Column("balanca_teclado")]
        public int BalancaTeclado { get; set; }

        [Column("balanca_tecla")]
        public int BalancaTecla { get; set; }

        [Column("balanca_codigo_produto")]
        public string BalancaCodigoProduto { get; set; }

        /// <summary>
        /// Stored as the integer value of BalancaTipoCapturaProdutoPDV, whose values range from 0
        /// to 3.
        /// </summary>
        [Column("balanca_tipo_captura")]
        public BalancaTipoCapturaProdutoPDV BalancaTipoCaptura { get; set; }
        #endregion

        #region exclusivos para DFe NFe
        /// <summary>
        /// codigo de beneficio fiscal NFe
        /// </summary>
        [Column("codigo_beneficio_fiscal")]
        public string CodigoBeneficioFiscal { get; set; }

        [Column("modalidade_bc")]
        public ModalidadeBCPDV ModalidadeBC { get; set; } = ModalidadeBCPDV.ValorOperacao;

        [Column("modalidade_bc_st")]
        public ModalidadeBCSTPDV ModalidadeBCST { get; set; } = ModalidadeBCSTPDV.MargemValorAgregado;
        #endregion
    }
}
