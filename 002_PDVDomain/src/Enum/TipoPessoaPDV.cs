/*
 * Person type, Fisica or Juridica; the default 0 is Fisica.
 */
namespace PDV.Domain.Enum;
public enum TipoPessoaPDV
{
    Fisica = 0,
    Juridica = 1,
}
