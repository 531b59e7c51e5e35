/*
 * Calculation basis for PIS/COFINS: none, by value or by quantity. Values start at 1.
 */
namespace PDV.Domain.Enum;
public enum TipoCalculoPISCOFINSPDV
{
    Nenhum = 1,
    Valor = 2,
    Quantidade = 3
}
