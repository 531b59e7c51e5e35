/*
 * Payment method kinds, numbered 0 to 18 with no gaps; Nenhum is the default 0.
 */
namespace PDV.Domain.Enum;
public enum TipoTituloPDV
{
    Nenhum = 0,
    Dinheiro = 1,
    Cheque = 2,
    CartaoCredito = 3,
    CartaoDebito = 4,
    CreditoLoja = 5,
    ValeAlimentacao = 6,
    ValeRefeicao = 7,
    ValePresente = 8,
    ValeCombustivel = 9,
    DuplicataMercantil = 10,
    BoletoBancario = 11,
    /// <summary>
    /// SemPagamento, value 12, is a member distinct from Nenhum, value 0.
    /// </summary>
    SemPagamento = 12,
    Outro = 13,
    DepositoBancario = 14,
    PagamentoInstantaneoPIX = 15,
    Transferenciabancaria = 16,
    Programadefidelidade = 17,
    ValeCredito = 18
}
