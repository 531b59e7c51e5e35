/*
 * Price types a sale can use; the default 0 is Varejo.
 */
namespace PDV.Domain.Enum;
public enum TipoPrecoPDV
{
    Varejo = 0,
    Atacado = 1,
    Promocao = 2,
}
