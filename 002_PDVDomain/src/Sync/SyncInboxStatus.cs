/*
 * Inbox processing states; Recebido is 0, the default value.
 */
namespace PDV.Domain.Sync
{
    public enum SyncInboxStatus
    {
        Recebido = 0,
        Processando = 1,
        Processado = 2,
        Rejeitado = 3,
        Duplicado = 4,
        DeadLetter = 5
    }
}
