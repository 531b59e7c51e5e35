/*
 * Identifies modules by fixed numbers; only these two values are defined here.
 */
namespace PDV.Domain.Enum;
public enum Modulos
{
    PDVNaoFiscal = 12,
    PDVNaoFiscalFixo = 13
}
