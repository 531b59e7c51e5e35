/*
 * Tax rule categories, ICMS or PISCOFINS, numbered from 1.
 */
namespace PDV.Domain.Enum;
public enum TipoRegraFiscalPDV
{
    ICMS = 1,
    PISCOFINS = 2
}
