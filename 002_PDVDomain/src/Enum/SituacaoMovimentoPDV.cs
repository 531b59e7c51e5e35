/*
 * Open or closed state of a movement; zero, the default, is Aberto.
 */
namespace PDV.Domain.Enum;
public enum SituacaoMovimentoPDV
{
    Aberto = 0,
    Fechado = 1
}
