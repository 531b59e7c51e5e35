/*
 * Receipt terms, AVista or APrazo, starting at 1 so 0 is undefined.
 */
namespace PDV.Domain.Enum;
public enum TipoRecebimentoPDV
{
    AVista = 1,
    APrazo = 2
}
