/*
 * How a promotion's period is given: as a period or as fixed days.
 */
namespace PDV.Domain.Enum;
public enum TipoPeriodoPromocaoPDV
{
    Periodo = 1,
    DiasFixos = 2
}
