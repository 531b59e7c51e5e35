// Stand-in do Gestor: rotas da sincronização v2 (pdv/v2/sync/...), a preencher pela issue 8.
public static class SyncV2Rotas
{
    public static void MapSyncV2(this WebApplication app) {}
}
