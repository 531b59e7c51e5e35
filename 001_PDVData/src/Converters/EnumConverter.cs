using System;
using NFe.Classes.Informacoes.Pagamento;
using PDV.Domain.Enum;

namespace PDV.Data.Converters
{
    /// <summary>
    /// Maps the shop's payment types to the invoice payment codes from the NFe library; each case
    /// returns directly, so there is no fall-through between types.
    /// </summary>
    public static class EnumConverter
    {
        /// <summary>
        /// Several types map to codes with different names, and ContaCorrente and CreditoLoja both
        /// map to fpCreditoEmLoja, so the mapping is not one-to-one and cannot be reversed.
        /// </summary>
        public static FormaPagamento ToFormaPagamento(TipoTituloPDV tipoTitulo)
        {
            switch (tipoTitulo)
            {
                case TipoTituloPDV.Dinheiro:
                    return FormaPagamento.fpDinheiro;
                case TipoTituloPDV.Cheque:
                    return FormaPagamento.fpCheque;
                case TipoTituloPDV.CartaoCredito:
                    return FormaPagamento.fpCartaoCredito;
                case TipoTituloPDV.CartaoDebito:
                    return FormaPagamento.fpCartaoDebito;
                case TipoTituloPDV.ContaCliente:
                    return FormaPagamento.fpCreditoEmLoja;
                case TipoTituloPDV.Vale:
                    return FormaPagamento.fpValeAlimentacao;
                case TipoTituloPDV.ValeCombustivel:
                    return FormaPagamento.fpValeRefeicao;
                case TipoTituloPDV.ValeRefeicao:
                    return FormaPagamento.fpValePresente;
                case TipoTituloPDV.ValeAlimentacao:
                    return FormaPagamento.fpValeCombustivel;
                case TipoTituloPDV.ValeCompras:
                    return FormaPagamento.fpDuplicataMercantil;
                case TipoTituloPDV.Convenio:
                    return FormaPagamento.fpBoletoBancario;
                case TipoTituloPDV.InterPagamento:
                    return FormaPagamento.fpSemPagamento;
                case TipoTituloPDV.CartaoFidelidade:
                    return FormaPagamento.fpOutro;
                case TipoTituloPDV.PIXTransferencia:
                    return FormaPagamento.fpDepositoBancario;
                case TipoTituloPDV.PIXQRCode:
                    return FormaPagamento.fpPagamentoInstantaneoPIX;
                case TipoTituloPDV.PIXTeclado:
                    return FormaPagamento.fpTransferenciabancario;
                case TipoTituloPDV.SemPagamento:
                    return FormaPagamento.fpProgramadefidelidade;
                case TipoTituloPDV.CreditoLoja:
                    return FormaPagamento.fpCreditoEmLoja;
                // A value added to TipoTituloPDV without a case here throws rather than falling
                // back to fpOutro.
                default:
                    throw new ArgumentOutOfRangeException("tipoTitulo", tipoTitulo, null);
            }
        }
    }
}
