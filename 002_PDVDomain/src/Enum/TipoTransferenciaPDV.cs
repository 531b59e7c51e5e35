/*
 * Transfer kinds; values start at 2, so 0 and 1 match no member.
 */
namespace PDV.Domain.Enum;
public enum TipoTransferenciaPDV
{
    Suprimento = 2,
    Sangria = 3
}
