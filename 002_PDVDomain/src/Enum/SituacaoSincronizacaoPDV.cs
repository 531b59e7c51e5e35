/*
 * Synchronization progress states; the default 0 is NaoSincronizado.
 */
namespace PDV.Domain.Enum;
public enum SituacaoSincronizacaoPDV
{
    NaoSincronizado = 0,
    Sincronizando = 1,
    Sincronizado = 2,
    Erro = 3
}
