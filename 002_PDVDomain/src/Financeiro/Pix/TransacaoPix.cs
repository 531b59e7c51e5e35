/*
 * Maps one row of transacao_pix: a Pix charge tied to a company, sale, title and account, carrying
 * its tx id, QR payload, amount, status and payer details. Status starts as Pendente on
 * construction. data_pagamento is nullable, so a charge can have no payment date. The creation and
 * expiry dates are non-nullable DateTime values and stay at DateTime.MinValue if never set.
 */
using PDV.Domain.Core;
using PDV.Domain.Enum;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro.Pix
{
    [Table("transacao_pix")]
    public class TransacaoPix : ModeloPDV
    {
        [Column("empresa_id")] public string EmpresaId { get; set; }
        [Column("venda_id")] public string VendaId { get; set; }
        [Column("titulo_id")] public string TituloId { get; set; }
        [Column("conta_corrente_id")] public string ContaCorrenteId { get; set; }
        [Column("tx_id")] public string TxId { get; set; }
        [Column("qrcode_payload")] public string QrCodePayload { get; set; }
        [Column("location")] public string Location { get; set; }
        [Column("valor")] public decimal Valor { get; set; }
        [Column("chave_pix")] public string ChavePix { get; set; }
        [Column("status")] public StatusCobrancaPixPDV Status { get; set; } = StatusCobrancaPixPDV.Pendente;
        [Column("data_criacao")] public DateTime DataCriacao { get; set; }
        [Column("data_expiracao")] public DateTime DataExpiracao { get; set; }
        [Column("data_pagamento")] public DateTime? DataPagamento { get; set; }
        [Column("end_to_end_id")] public string EndToEndId { get; set; }
        [Column("pagador_nome")] public string PagadorNome { get; set; }
        [Column("pagador_documento")] public string PagadorDocumento { get; set; }
        /// <summary>
        /// The gateway response is kept as raw text.
        /// </summary>
        [Column("gateway_resposta")] public string GatewayResposta { get; set; }
        /// <summary>
        /// The manual confirmation flag defaults to false, and its reason goes in
        /// MotivoConfirmacaoManual.
        /// </summary>
        [Column("confirmada_manual")] public bool ConfirmadaManual { get; set; }
        [Column("motivo_confirmacao_manual")] public string MotivoConfirmacaoManual { get; set; }
        [Column("motivo_cancelamento")] public string MotivoCancelamento { get; set; }
        [Column("funcionario_id")] public string FuncionarioId { get; set; }
    }
}
