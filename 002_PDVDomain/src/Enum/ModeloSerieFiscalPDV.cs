/*
 * Names fiscal document models, numbered from 1, so the default 0 matches no member.
 */
namespace PDV.Domain.Enum;
public enum ModeloSerieFiscalPDV
{
    NFe = 1,
    NFCe = 2,
    NFSe = 3,
    CTe = 4,
    CTeOS = 5,
    MDFe = 6
}
