// Stand-in do servidor Gestor (back office) do PDV: responde às rotas que o PDVClient chama.
// Uso: dotnet run --project stubs/Gestor -- --urls http://127.0.0.1:5080 [--dados arquivo.json]
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

var app = GestorServidor.Criar(args);
app.Run();

public static class GestorServidor
{
    /// <summary>
    /// Monta o servidor; o armazém parte do arquivo de dados (padrão: dados.json ao lado do programa).
    /// </summary>
    public static WebApplication Criar(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        string arquivo = builder.Configuration["dados"] ?? Path.Combine(AppContext.BaseDirectory, "dados.json");
        builder.Services.AddSingleton(new Armazem(arquivo));
        builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        var app = builder.Build();
        var armazem = app.Services.GetRequiredService<Armazem>();

        // Toda rota, menos sistema/info e autenticar, exige o token emitido por autenticar.
        app.Use(async (ctx, next) =>
        {
            string rota = ctx.Request.Path.Value.Trim('/').ToLowerInvariant();
            string auth = ctx.Request.Headers.Authorization.ToString();
            if (rota != "sistema/info" && rota != "autenticar"
                && !(auth.StartsWith("Bearer ") && armazem.Tokens.ContainsKey(auth.Substring(7))))
            {
                ctx.Response.StatusCode = 401;
                await ctx.Response.WriteAsJsonAsync(Erro("Token inválido ou ausente"));
                return;
            }
            await next();
        });

        app.MapGet("sistema/info", () => new { Sistema = "Gestor (stand-in)", Versao = "1.0" });

        app.MapPost("autenticar", (JsonObject login) =>
        {
            var d = armazem.Dados;
            if (Texto(login, "usuario") != (string)d["Usuario"] || Texto(login, "senha") != (string)d["Senha"]
                || Texto(login, "bancoDados") != (string)d["BancoDados"])
                return Results.Json(Erro("Usuário, senha ou banco de dados inválido"), statusCode: 401);
            string token = Guid.NewGuid().ToString("N");
            armazem.Tokens[token] = true;
            return Results.Json(new { AccessToken = token });
        });

        // Sincronização: cada registro é guardado pelo id; um novo envio substitui o anterior.
        MapSincronizar(app, armazem, "pdv/sincronizarvenda", "vendas", false, "venda");
        MapSincronizar(app, armazem, "pdv/sincronizarlistavenda", "vendas", true, "venda");
        MapSincronizar(app, armazem, "pdv/sincronizarMovimento", "movimentos", false, "movimento");
        MapSincronizar(app, armazem, "pdv/sincronizarsangria", "sangrias", false, null);
        MapSincronizar(app, armazem, "pdv/sincronizarlistasangria", "sangrias", true, null);
        MapSincronizar(app, armazem, "pdv/sincronizarsuprimento", "suprimentos", false, null);
        MapSincronizar(app, armazem, "pdv/sincronizarlistasuprimento", "suprimentos", true, null);
        MapSincronizar(app, armazem, "pdv/sincronizarpermissaotoken", "permissoestoken", false, "permissaoToken");
        MapSincronizar(app, armazem, "pdv/sincronizarlistapermissaotoken", "permissoestoken", true, null);
        foreach (var (rota, colecao) in new[] { ("pdv/sincronizarvendagestor", "vendas"), ("pdv/sincronizarmovimentogestor", "movimentos"),
            ("pdv/sincronizarsangriagestor", "sangrias"), ("pdv/sincronizarsuprimentogestor", "suprimentos"),
            ("pdv/sincronizarpermissaotokengestor", "permissoestoken") })
        {
            // Passa ao banco do Gestor os registros já recebidos; Data false se algum id nunca chegou.
            app.MapPost(rota, (JsonObject corpo) =>
            {
                var ids = (Campo(corpo, "listaGuid") as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).ToList();
                bool todos = true;
                foreach (var id in ids)
                {
                    if (id != null && armazem.Colecao(colecao).TryGetValue(id, out var registro))
                        armazem.Guardar(colecao + "gestor", id, registro);
                    else
                        todos = false;
                }
                return Ok(todos);
            });
        }

        // Limite de crédito: liberado se o valor cabe no limite menos o saldo em aberto do cliente.
        app.MapPost("pessoas/pessoa/validarLimiteCredito", (JsonObject corpo) =>
        {
            string codigo = Texto(corpo, "pessoaCodigoGeral");
            var pessoa = Lista("Pessoas").FirstOrDefault(p => Texto(p, "CodigoGeral") == codigo);
            if (pessoa == null)
                return Results.Json(Erro($"Cliente {codigo} não encontrado no Gestor"), statusCode: 404);
            decimal disponivel = Numero(pessoa, "LimiteCredito") - Numero(pessoa, "SaldoAberto");
            decimal valor = Numero(corpo, "valorUtilizar");
            bool liberado = valor <= disponivel;
            return Ok(new
            {
                Liberado = liberado,
                Observacao = liberado ? $"Crédito liberado. Disponível: {disponivel:N2}"
                    : $"Limite de crédito insuficiente. Disponível: {disponivel:N2}, solicitado: {valor:N2}"
            });
        });

        app.MapGet("estoque/produto/{id:int}", (int id) =>
        {
            var produto = Lista("Produtos").FirstOrDefault(p => Texto(p, "Id") == id.ToString());
            return produto == null ? Results.Json(Erro($"Produto {id} não encontrado no Gestor"), statusCode: 404)
                : Ok(new { Id = id, Estoque = Numero(produto, "Estoque") });
        });

        // Vales-crédito do cliente com saldo e em aberto; empresa e número filtram quando vêm.
        app.MapGet("pdv/valecredito", (string cliente, string empresa, string numero) =>
            Ok(Lista("ValesCredito").Where(v => Texto(v, "ClienteId") == cliente
                    && (empresa == null || Texto(v, "EmpresaId") == empresa) && (numero == null || Texto(v, "Numero") == numero)
                    && Texto(v, "Situacao") == "Aberto" && Numero(v, "Saldo") > 0)
                .Select(v => new { ValeId = (int)Numero(v, "ValeId"), Numero = Texto(v, "Numero"), Saldo = Numero(v, "Saldo"), Situacao = Texto(v, "Situacao") })
                .ToList()));

        // O que o Gestor guardou de uma coleção (para o exemplo e os testes conferirem).
        app.MapGet("stub/armazem/{colecao}", (string colecao) => armazem.Colecao(colecao).Values);

        app.MapSyncV2();
        app.MapFallback((HttpContext ctx) => Results.Json(Erro($"Rota {ctx.Request.Path} não existe no Gestor"), statusCode: 404));
        return app;

        IEnumerable<JsonObject> Lista(string nome) => (armazem.Dados[nome] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
    }

    /// <summary>
    /// Rota que guarda registros (um, ou uma lista) pelo id de item[campo] (ou do próprio item).
    /// Um registro recusado faz o envio todo voltar 400 com o erro, sem guardar nada.
    /// Uma lista vazia é um envio sem nada a guardar, respondido como sucesso.
    /// </summary>
    private static void MapSincronizar(WebApplication app, Armazem armazem, string rota, string colecao, bool lista, string campo)
    {
        app.MapPost(rota, (JsonNode corpo) =>
        {
            var itens = lista ? (corpo as JsonArray)?.ToList() : new List<JsonNode> { corpo };
            if (itens == null)
                return Results.Json(Erro("Nenhum registro enviado"), statusCode: 400);
            var registros = new List<(string Id, JsonNode Item)>();
            foreach (var item in itens)
            {
                var registro = (campo == null ? item : Campo(item as JsonObject, campo)) as JsonObject;
                string id = Texto(registro, "id");
                string erro = string.IsNullOrEmpty(id) ? "Registro sem id" : Recusa(colecao, item as JsonObject, registro);
                if (erro != null)
                    return Results.Json(Erro($"{erro} ({colecao}, id {id})"), statusCode: 400);
                registros.Add((id, item));
            }
            foreach (var (id, item) in registros)
                armazem.Guardar(colecao, id, item);
            return Ok(true);
        });
    }

    /// <summary>
    /// O que o Gestor não aceita: venda sem itens ou pagamentos, sangria ou suprimento sem valor.
    /// </summary>
    private static string Recusa(string colecao, JsonObject item, JsonObject registro) => colecao switch
    {
        "vendas" when (Campo(item, "vendaItens") as JsonArray)?.Count is null or 0 => "Venda sem itens",
        "vendas" when (Campo(item, "vendaPagamentos") as JsonArray)?.Count is null or 0 => "Venda sem pagamentos",
        "sangrias" or "suprimentos" when Numero(registro, "valor") <= 0 => "Valor deve ser maior que zero",
        _ => null
    };

    public static IResult Ok(object dados) => Results.Json(new { Success = true, Data = dados });

    public static object Erro(string mensagem) => new { Success = false, Error = mensagem };

    /// <summary>
    /// Propriedade de um objeto JSON, sem diferenciar maiúsculas no nome.
    /// </summary>
    public static JsonNode Campo(JsonObject obj, string nome)
        => obj?.FirstOrDefault(p => string.Equals(p.Key, nome, StringComparison.OrdinalIgnoreCase)).Value;

    public static string Texto(JsonObject obj, string nome) => Campo(obj, nome)?.ToString();

    public static decimal Numero(JsonObject obj, string nome)
        => decimal.TryParse(Texto(obj, nome), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;
}

/// <summary>
/// Memória do stand-in: cadastros lidos do arquivo de dados e registros recebidos, por coleção e id.
/// </summary>
public class Armazem
{
    public JsonObject Dados { get; }
    public ConcurrentDictionary<string, bool> Tokens { get; } = new();
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, JsonNode>> _colecoes = new(StringComparer.OrdinalIgnoreCase);

    public Armazem(string arquivo)
    {
        Dados = JsonNode.Parse(File.ReadAllText(arquivo)).AsObject();
    }

    public ConcurrentDictionary<string, JsonNode> Colecao(string nome)
        => _colecoes.GetOrAdd(nome, _ => new ConcurrentDictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// Guarda o registro pelo id; um novo envio do mesmo id substitui o anterior.
    /// </summary>
    public void Guardar(string colecao, string id, JsonNode registro) => Colecao(colecao)[id] = registro.DeepClone();
}
