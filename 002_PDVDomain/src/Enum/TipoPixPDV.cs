/*
 * Pix kind, Interno or Gateway; values start at 1, so 0 is unnamed.
 */
namespace PDV.Domain.Enum
{
    public enum TipoPixPDV
    {
        Interno = 1,
        Gateway = 2
    }
}
