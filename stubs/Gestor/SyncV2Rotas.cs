// Stand-in do Gestor: rotas da sincronização v2 (pdv/v2/sync/...) que o SyncV2HttpClient do PDV chama.
using System.Text.Json.Nodes;

public static class SyncV2Rotas
{
    // Tipos de agregado e de evento que o Gestor aceita (os de PDV.Domain.Sync: SyncAggregateType, SyncEventType).
    private static readonly HashSet<string> Agregados = new()
    {
        "Venda", "Movimento", "Sangria", "Suprimento", "Cancelamento", "PermissaoToken", "NotaFiscal", "Ping", "Heartbeat"
    };

    private static readonly HashSet<string> TiposEvento = new()
    {
        "VendaFinalizada", "CupomCancelado", "NFCeAutorizada", "NFCeRejeitada", "NFeRejeitada", "NFeAutorizada",
        "NFeContingenciaEmitida", "NFeContingenciaRegularizada", "NFeCancelada", "VendaCancelada", "CaixaAberto",
        "CaixaFechado", "Sangria", "Suprimento", "TituloMovimento", "RecebimentoAPrazo", "EstoqueEstornado",
        "PermissaoToken", "Ping", "ResumoOutbox"
    };

    public static void MapSyncV2(this WebApplication app)
    {
        var armazem = app.Services.GetRequiredService<Armazem>();

        // Cada evento volta Processado na primeira vez do seu event_id e Duplicado depois;
        // o que não dá para aceitar volta Rejeitado com a categoria Validacao (JSON em snake_case).
        app.MapPost("pdv/v2/sync/eventos", (JsonObject envelope) =>
        {
            var recebidos = armazem.Colecao("sync_eventos");
            var resultados = new JsonArray();
            foreach (var evento in envelope["eventos"] as JsonArray ?? new JsonArray())
            {
                string eventId = (evento as JsonObject)?["event_id"]?.ToString();
                string erro = Validar(evento as JsonObject, eventId);
                string resultado = erro != null ? "Rejeitado"
                    : recebidos.TryAdd(eventId, evento.DeepClone()) ? "Processado" : "Duplicado";
                var item = new JsonObject { ["event_id"] = eventId, ["resultado"] = resultado };
                if (erro != null)
                {
                    item["erro"] = erro;
                    item["error_categoria"] = "Validacao";
                }
                resultados.Add(item);
            }
            return Results.Json(new JsonObject { ["resultados"] = resultados });
        });

        // Dead letters relatadas pelo terminal: guardadas por event_id (um novo relato substitui o anterior).
        app.MapPost("pdv/v2/sync/deadletters", (JsonObject envelope) =>
        {
            var itens = envelope["dead_letters"] as JsonArray ?? new JsonArray();
            foreach (var item in itens.OfType<JsonObject>().Where(i => i["event_id"] != null))
                armazem.Guardar("sync_deadletters", item["event_id"].ToString(), item);
            return Results.Json(new JsonObject { ["recebidas"] = itens.Count });
        });
    }

    /// <summary>
    /// Motivo da rejeição do evento, ou null quando ele pode ser aceito.
    /// </summary>
    private static string Validar(JsonObject evento, string eventId)
    {
        if (evento == null || string.IsNullOrEmpty(eventId))
            return "Evento sem event_id";
        string agregado = evento["aggregate_type"]?.ToString();
        if (!Agregados.Contains(agregado ?? ""))
            return $"Tipo de agregado desconhecido: {agregado}";
        string tipo = evento["event_type"]?.ToString();
        if (!TiposEvento.Contains(tipo ?? ""))
            return $"Tipo de evento desconhecido: {tipo}";
        if (evento["payload"] is not JsonObject)
            return "Payload ausente ou não é um objeto JSON";
        return null;
    }
}
