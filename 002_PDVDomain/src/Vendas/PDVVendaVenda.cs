/*
 * Models a sale at the PDV: the Venda header with totals, customer data, fiscal note fields and
 * operator data, its VendaItem lines and its VendaPag payments. Only Venda carries a Table
 * attribute and derives from ModeloSincronizacaoPDV. Items and payments derive from ModeloPDV and
 * hold string members named for the sale (CodigoVenda, VendaId) rather than object references.
 * Computed members such as ValorRestante, TotalDesconto, TipoPrecoString and CodigoBarraVisual
 * build their values from stored fields. These three types are the ones
 * SincronizarVendaPDVRequestDto groups together.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using PDV.Domain.Core;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;

namespace PDV.Domain.Vendas
{
    /// <summary>
    /// Sale header; the customer data lives in the sale's own properties next to ClienteId instead
    /// of in a referenced object.
    /// </summary>
    [Table("venda")]
    public class Venda : ModeloSincronizacaoPDV
    {
        public DateTime DataVenda { get; set; }

        public DateTime DataFaturamento { get; set; }

        /// <summary>
        /// Dates are DateTime values but times are separate strings, so date and time are joined as
        /// text, as DataHoraVenda does.
        /// </summary>
        public string HoraVenda { get; set; }

        public string HoraFaturamento { get; set; }

        public decimal ValorBruto { get; set; }

        public decimal ValorDesconto { get; set; }

        public decimal ValorAcrescimo { get; set; }

        /// <summary>
        /// ValorLiquido, ValorPago, ValorInformado and ValorTroco are stored independently; nothing
        /// in this class recomputes one from the others.
        /// </summary>
        public decimal ValorLiquido { get; set; }

        public decimal ValorProdutos { get; set; }

        public decimal ValorPago { get; set; }

        public decimal ValorInformado { get; set; }
        
        public decimal ValorTroco { get; set; }

        /// <summary>
        /// Computed, not stored. Example: ValorLiquido 100.00 and ValorPago 60.00 give 40.00, while
        /// a payment of 120.00 gives -20.00, since nothing clamps the result at zero.
        /// </summary>
        public decimal ValorRestante => ValorLiquido - ValorPago;

        public string ClienteId { get; set; }
        
        public TipoPessoaPDV ClienteTipoPessoa { get; set; }

        public string ClienteCnpjCpf { get; set; }

        public string ClienteIeRg { get; set; }

        public string ClienteNome { get; set; }
        
        public string ClienteEndereco { get; set; }
        
        public string ClienteNumero { get; set; }
        
        public string ClienteBairro { get; set; }
        
        public string ClienteUf { get; set; }
        
        public string ClienteCidadeId { get; set; }
        
        public string ClienteCep { get; set; }

        public string ClienteCidadeCodigoIbge { get; set; }

        public string ClienteCidadeNome { get; set; }

        public string ClienteEmail { get; set; }

        /// <summary>
        /// A new sale starts with its fiscal note situation set to Aberto.
        /// </summary>
        public SituacaoNFePDV NotaFiscalSituacao { get; set; } = SituacaoNFePDV.Aberto;

        /// <summary>
        /// Nullable, so the note number can be absent, while NotaFiscalSerie is a plain int that
        /// starts at 0.
        /// </summary>
        public int? NotaFiscalNumero { get; set; }

        public string NotaFiscalCNF { get; set; }

        public int NotaFiscalSerie { get; set; }

        public string NotaFiscalNaturezaOperacao { get; set; }

        public string NotaFiscalInfoContribuinte { get; set; }

        public string NotaFiscalTipoMovimentacaoId { get; set; }

        public string NotaFiscalSerieFiscalId { get; set; }

        public string NotaFiscalXML { get; set; }

        public string NotaFiscalChaveAcesso { get; set; }

        public string NotaFiscalProtocolo { get; set; }

        public string NotaFiscalProtocoloDH { get; set; }

        public int NotaFiscalCstat { get; set; }

        public string NotaFiscalRetornoWebService { get; set; }

        public string TerminalId { get; set; }

        public string MovimentoId { get; set; }

        public string EmpresaId { get; set; }

        public string OperadorId { get; set; }

        public string OperadorNome { get; set; }

        public string VendedorId { get; set; }

        public string PlanoPagamentoId { get; set; }

        public string PlanoPagamentoDescricao { get; set; }

        public SituacaoVendaPDV Situacao { get; set; }

        public string MotivoCancelamento { get; set; }

        public int Sequencia { get; set; }

        /// <summary>
        /// Runtime-only flag, excluded from mapping by NotMapped.
        /// </summary>
        [NotMapped]
        public bool ItemPendenteSincronizado { get; set; }

        /// <summary>
        /// Joins the short date of the current culture with HoraVenda. With HoraVenda "14:30" the
        /// text ends in " - 14:30"; a null HoraVenda leaves it ending in " - ".
        /// </summary>
        [NotMapped]
        public string DataHoraVenda => DataVenda.ToShortDateString() + " - " + HoraVenda;

        /// <summary>
        /// Returns empty text while Situacao is Aberto. Any other situation formats DataFaturamento
        /// and HoraFaturamento the same way DataHoraVenda formats the sale date.
        /// </summary>
        [NotMapped]
        public string DataHoraFaturamento => Situacao == SituacaoVendaPDV.Aberto ? string.Empty : DataFaturamento.ToShortDateString() + " - " + HoraFaturamento;

        /// <summary>
        /// C2 uses the current culture's currency symbol with two decimals, and the date shown is
        /// DataFaturamento even for an open sale.
        /// </summary>
        public override string ToString() => $"Venda #{Sequencia} - {ValorLiquido.ToString("C2")} - {DataFaturamento.ToShortDateString()} {HoraFaturamento}";
    }

    /// <summary>
    /// Sale line holding price, discount and quantity data plus per-item tax values in
    /// NotaFiscal-prefixed properties.
    /// </summary>
    public class VendaItem : ModeloPDV
    {
        /// <summary>
        /// The item has no Venda reference; it carries only this string.
        /// </summary>
        public string CodigoVenda { get; set; }
        
        public string CodigoProduto { get; set; }
        
        public string CodigoProdutoInterno { get; set; }
        
        public string CodigoBarra { get; set; }
        
        public string CodigoBarraReferencia { get; set; }
        
        public int Sequencia { get; set; }
        
        public string CodigoUnidade { get; set; }
        
        public string Unidade { get; set; }
        
        /// <summary>
        /// Quantidade is decimal, so fractional quantities fit.
        /// </summary>
        public decimal Quantidade { get; set; }
        
        public string Descricao { get; set; }
        
        public decimal ValorUnitario { get; set; }
        
        public decimal ValorDesconto { get; set; }
        
        /// <summary>
        /// DescontoVenda is kept apart from ValorDesconto, and TotalDesconto adds the two.
        /// </summary>
        public decimal DescontoVenda { get; set; }
        
        public decimal ValorAcrescimo { get; set; }
        
        public decimal ValorBruto { get; set; }
        
        public decimal ValorLiquido { get; set; }
        
        public bool Cancelado { get; set; }
        
        public TipoPrecoPDV TipoPreco { get; set; }

        /// <summary>
        /// Suffix placed after the description: Atacado gives "(A)", Promocao gives "(P)", and
        /// Varejo or any unlisted value gives empty text.
        /// </summary>
        public string TipoPrecoString
        {
            get
            {
                switch (TipoPreco)
                {
                    case TipoPrecoPDV.Varejo:
                        return string.Empty;
                    case TipoPrecoPDV.Atacado:
                        return "(A)";
                    case TipoPrecoPDV.Promocao:
                        return "(P)";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Example: ValorDesconto 2.00 and DescontoVenda 0.50 give a TotalDesconto of 2.50.
        /// </summary>
        public decimal TotalDesconto => ValorDesconto + DescontoVenda;
        
        public string NCM { get; set; }
        
        public string CEST { get; set; }
        
        public string TributoId { get; set; }
        
        public string NotaFiscalCodigoANP { get; set; }
        
        public string NotaFiscalDescricaoANP { get; set; }
        
        public decimal NotaFiscalPercentualGlp { get; set; }
        
        public decimal NotaFiscalPercentualGnn { get; set; }
        
        public decimal NotaFiscalPercentualGni { get; set; }
        
        public decimal NotaFiscalValorPartida { get; set; }
        
        public decimal NotaFiscalAliquotaAdRemICMSRet { get; set; }
        
        public decimal NotaFiscalPesoBruto { get; set; }
        
        public decimal NotaFiscalPesoLiquido { get; set; }
        
        public decimal NotaFiscalAliquotaInterna { get; set; }
        
        public string NotaFiscalCFOP { get; set; }
        
        public string NotaFiscalCSTICMS { get; set; }
        
        public string NotaFiscalCSTPIS { get; set; }
        
        public string NotaFiscalCSTCOFINS { get; set; }
        
        public decimal NotaFiscalBaseICMS { get; set; }
        
        public decimal NotaFiscalValorICMS { get; set; }
        
        public decimal NotaFiscalReducaoBcIcms { get; set; }
        
        public decimal NotaFiscalAliquotaICMS { get; set; }
        
        public decimal NotaFiscalAliquotaICMSInterestadual { get; set; }
        
        public decimal PercentualCreditoICMS { get; set; }
        
        public decimal ValorCreditoICMS { get; set; }
        
        public decimal NotaFiscalReducaoBcIcmsSt { get; set; }
        
        public decimal NotaFiscalAliquotaICMSST { get; set; }
        
        public decimal NotaFiscalValorICMSST { get; set; }
        
        public decimal NotaFiscalBaseICMSST { get; set; }
        
        public decimal NotaFiscalMVA { get; set; }
        
        public decimal NotaFiscalValorTributos { get; set; }
        
        public decimal NotaFiscalAliquotaPIS { get; set; }
        
        public decimal NotaFiscalValorPIS { get; set; }

        public decimal NotaFiscalBasePIS { get; set; }

        public decimal NotaFiscalBaseCOFINS { get; set; }

        public decimal NotaFiscalAliquotaCOFINS { get; set; }

        public decimal NotaFiscalValorCOFINS { get; set; }
        
        public decimal NotaFiscalValorIcmsMonoRet { get; set; }
        
        public decimal NotaFiscalQuantidadeBCMonoRet { get; set; }
        
        /// <summary>
        /// At construction the BC modality is ValorOperacao and the BC ST modality is
        /// MargemValorAgregado.
        /// </summary>
        public ModalidadeBCPDV NotaFiscalModalidadeBC { get; set; } = ModalidadeBCPDV.ValorOperacao;
        
        public ModalidadeBCSTPDV NotaFiscalModalidadeBCST { get; set; } = ModalidadeBCSTPDV.MargemValorAgregado;

        public string CodigoBeneficioFiscal { get; set; }

        /// <summary>
        /// Exposes the ToString text as a property, for code that reads properties instead of
        /// calling methods.
        /// </summary>
        public string VendaItemToString => ToString();

        /// <summary>
        /// Returns CodigoBarraReferencia if it is non-empty, then CodigoBarra, and otherwise
        /// returns CodigoProdutoInterno unchecked, which can itself be null. Example: reference
        /// unset and barcode set returns the barcode.
        /// </summary>
        public string CodigoBarraVisual
        {
            get
            {
                if (!string.IsNullOrEmpty(CodigoBarraReferencia))
                    return CodigoBarraReferencia;
                else if (!string.IsNullOrEmpty(CodigoBarra))
                    return CodigoBarra;
                else
                    return CodigoProdutoInterno;
            }
        }

        /// <summary>
        /// Always inserts a space between the two parts, so a Varejo item named "Item" gives "Item
        /// " with a trailing space.
        /// </summary>
        public override string ToString() => $"{Descricao} {TipoPrecoString}";
    }

    /// <summary>
    /// One payment of a sale; card details and title settings such as TituloAbrirGaveta are carried
    /// on the payment itself.
    /// </summary>
    public class VendaPag : ModeloPDV
    {
        public string VendaId { get; set; }
        
        public int Sequencia { get; set; }
        
        public DateTime Vencimento { get; set; }
        
        /// <summary>
        /// ValorPago and ValorInformado mirror the pair on Venda; this class does not derive one
        /// from the other.
        /// </summary>
        public decimal ValorPago { get; set; }
        
        public decimal ValorInformado { get; set; }
        
        public string TituloId { get; set; }
        
        public string FuncionarioId { get; set; }
        
        public string BandeiraCartaoId { get; set; }

        public TipoBandeiraPDV TipoBandeiraNFe { get; set; }
        
        public string CodigoAutorizacaoCartao { get; set; }
        
        /// <summary>
        /// Installment count as a plain int with no range check here.
        /// </summary>
        public int ParcelasCartao { get; set; }
        
        public string ObservacoesCartao { get; set; }

        public string TituloDescricao { get; set; }

        public string PlanoPagamentoDescricao { get; set; }

        public TipoRecebimentoPDV TituloTipoRecebimento { get; set; }

        public TipoTituloPDV TituloTipoTitulo { get; set; }

        public bool TituloAbrirGaveta { get; set; }

        public bool TituloExigeEmissaoNFCe { get; set; }

        /// <summary>
        /// Shows TituloDescricao and the paid amount in the current culture's currency format.
        /// </summary>
        public override string ToString() => $"{TituloDescricao} - {ValorPago.ToString("C2")}";
    }
}
