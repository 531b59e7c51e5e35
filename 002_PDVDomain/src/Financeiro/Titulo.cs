using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    /// <summary>
    /// Payment type in table "titulo". MovimentoTitulo and PlanoPagamentoTitulo refer to it.
    /// </summary>
    [Table("titulo")]
    public class Titulo : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Exclusivo para controle do operador/supervisor que sera impresso na nota e conferencia caixa
        /// </summary>
        [Column("tipo_titulo")]
        public TipoTituloPDV TipoTitulo { get; set; }

        /// <summary>
        /// Exclusivo para controle do operador/supervisor que sera impresso na NFC-e
        /// </summary>
        [Column("tipo_recebimento")]
        public TipoRecebimentoPDV TipoRecebimento { get; set; }

        /// <summary>
        /// Exclusivo para controle do operador/supervisor quando for devido a uma regra de vencimento
        /// onde so pode emitir NFCe quando atender a regra
        /// </summary>
        [Column("exigir_emissao_nfce")]
        public bool ExigirEmissaoNFCe { get; set; }

        /// <summary>
        /// When true, choosing this payment type is meant to open the cash drawer.
        /// </summary>
        [Column("abrir_gaveta")]
        public bool AbrirGaveta { get; set; }

        /// <summary>
        /// Campo que sera impresso no cupom do cliente
        /// </summary>
        [Column("codigo_pdv")]
        public string CodigoPDV { get; set; }

        /// <summary>
        /// Caumpo usado pelas administradoras de cartao de credito para crair as parcelas
        /// automanticamente quando o cliente lleva produto no cartao nos frente de caixa
        /// </summary>
        [Column("gerar_parcelas")]
        public bool GerarParcelas { get; set; }

        /// <summary>
        /// campo que informa os dados do cartao na NFC-e
        /// </summary>
        [Column("solicitar_dados_cartao")]
        public bool SolicitarDadosCartao { get; set; }
        /// <summary>
        /// An int here, while TituloCodigoInterno on MovimentoTitulo copies it for display.
        /// </summary>
        [Column("codigo_interno")]
        public int CodigoInterno { get; set; }

        /// <summary>
        /// Tipo do PIX (interno ou gateway) dos títulos de pagamento instantâneo
        /// </summary>
        [Column("tipo_pix")]
        public TipoPixPDV? TipoPix { get; set; }

        /// <summary>
        /// Conta corrente (chave PIX e credencial bancária) das cobranças PIX gateway
        /// </summary>
        [Column("conta_corrente_id")]
        public string ContaCorrenteId { get; set; }
    }
}
