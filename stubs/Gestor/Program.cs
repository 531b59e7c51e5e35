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

        // O que o Gestor guardou de uma coleção (para o exemplo e os testes conferirem).
        app.MapGet("stub/armazem/{colecao}", (string colecao) => armazem.Colecao(colecao).Values);

        app.MapSyncV2();
        return app;
    }

    public static object Erro(string mensagem) => new { Success = false, Error = mensagem };

    /// <summary>
    /// Valor texto de uma propriedade, sem diferenciar maiúsculas no nome.
    /// </summary>
    public static string Texto(JsonObject obj, string nome)
        => obj?.FirstOrDefault(p => string.Equals(p.Key, nome, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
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
