/*
 * Transfer states Aberto and Confirmado; values start at 1, so 0 is undefined.
 */
namespace PDV.Domain.Enum;
public enum SituacaoTransferenciaPDV
{
    Aberto = 1,
    Confirmado = 2
}
