/*
 * Capture type, Peso or Valor; the default 0 is Peso.
 */
namespace PDV.Domain.Enum;
public enum TipoCapturaBalanca
{
    Peso = 0,
    Valor = 1
}
