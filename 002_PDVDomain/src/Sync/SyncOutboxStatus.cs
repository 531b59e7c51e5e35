/*
 * Outbox delivery states; Pendente is 0, the default value.
 */
namespace PDV.Domain.Sync
{
    public enum SyncOutboxStatus
    {
        Pendente = 0,
        Enviando = 1,
        Enviado = 2,
        Confirmado = 3,
        Erro = 4,
        DeadLetter = 5
    }
}
