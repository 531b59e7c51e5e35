/*
 * Converts the point-of-sale payment title type into the FormaPagamento code of the NFe library's
 * payment information. It is an extension method, called as tipoTitulo.ToFormaPagamento().
 */
using System;
using NFe.Classes.Informacoes.Pagamento;
using PDV.Domain.Enum;

namespace PDV.Data.Converters
{
    public static class EnumConverter
    {
        /// <summary>
        /// Several types map to codes with different names, and ValeCredito and CreditoLoja both
        /// map to fpCreditoEmLoja, so the mapping is not one-to-one and cannot be reversed.
        /// </summary>
        public static FormaPagamento ToFormaPagamento(this TipoTituloPDV tipoTitulo)
        {
            // Each listed type returns a fixed code and the switch keeps no state, so the same
            // input always gives the same code. For example, CartaoDebito returns fpCartaoDebito
            // and PagamentoInstantaneoPIX returns fpPagamentoInstantaneoPIX.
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
                case TipoTituloPDV.CreditoLoja:
                    return FormaPagamento.fpCreditoEmLoja;
                case TipoTituloPDV.ValeAlimentacao:
                    return FormaPagamento.fpValeAlimentacao;
                case TipoTituloPDV.ValeRefeicao:
                    return FormaPagamento.fpValeRefeicao;
                case TipoTituloPDV.ValePresente:
                    return FormaPagamento.fpValePresente;
                case TipoTituloPDV.ValeCombustivel:
                    return FormaPagamento.fpValeCombustivel;
                case TipoTituloPDV.DuplicataMercantil:
                    return FormaPagamento.fpDuplicataMercantil;
                case TipoTituloPDV.BoletoBancario:
                    return FormaPagamento.fpBoletoBancario;
                case TipoTituloPDV.SemPagamento:
                    return FormaPagamento.fpSemPagamento;
                case TipoTituloPDV.Outro:
                    return FormaPagamento.fpOutro;
                case TipoTituloPDV.DepositoBancario:
                    return FormaPagamento.fpDepositoBancario;
                case TipoTituloPDV.PagamentoInstantaneoPIX:
                    return FormaPagamento.fpPagamentoInstantaneoPIX;
                // The names differ slightly between the two enums here: Transferenciabancaria
                // becomes fpTransferenciabancario.
                case TipoTituloPDV.Transferenciabancaria:
                    return FormaPagamento.fpTransferenciabancario;
                case TipoTituloPDV.Programadefidelidade:
                    return FormaPagamento.fpProgramadefidelidade;
                case TipoTituloPDV.ValeCredito:
                    return FormaPagamento.fpCreditoEmLoja;
                default:
                    // Any value not listed, such as a new TipoTituloPDV member or an integer cast
                    // to the enum, throws ArgumentOutOfRangeException naming tipoTitulo and
                    // carrying the value, instead of falling back to fpOutro.
                    throw new ArgumentOutOfRangeException("tipoTitulo", tipoTitulo, null);
            }
        }
    }
}
