/*
 * Result kinds for an event; Recebido is 0, the default value.
 */
namespace PDV.Domain.Sync
{
    public enum SyncResultadoTipo
    {
        Recebido = 0,
        Processado = 1,
        Rejeitado = 2,
        Duplicado = 3
    }
}
