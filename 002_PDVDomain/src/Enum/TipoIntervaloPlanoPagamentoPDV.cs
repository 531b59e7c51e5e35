/*
 * Interval kinds for payment plans, numbered from 1, so 0 is undefined.
 */
namespace PDV.Domain.Enum;
public enum TipoIntervaloPlanoPagamentoPDV
{
    Corrido = 1,
    Fixo = 2,
    Personalizado = 3
}
