/*
 * String constants naming the aggregate types a sync event may refer to. Because they are const,
 * other assemblies embed them at compile time, so a change requires rebuilding those callers.
 */
namespace PDV.Domain.Sync
{
    public static class SyncAggregateType
    {
        public const string Venda = "Venda";
        public const string Movimento = "Movimento";
        public const string Sangria = "Sangria";
        public const string Suprimento = "Suprimento";
        public const string Cancelamento = "Cancelamento";
        public const string PermissaoToken = "PermissaoToken";
        public const string NotaFiscal = "NotaFiscal";
        public const string Ping = "Ping";
        public const string Heartbeat = "Heartbeat";
    }
}
