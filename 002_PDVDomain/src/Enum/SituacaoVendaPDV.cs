/*
 * Sale states; the default 0 is Aberto, with Faturado and Cancelado as the other states.
 */
namespace PDV.Domain.Enum;
public enum SituacaoVendaPDV
{
    Aberto = 0,
    Faturado = 1,
    Cancelado = 2
}
