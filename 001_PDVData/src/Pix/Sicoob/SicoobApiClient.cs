/*
 * Sends JSON requests to the bank's Pix v2 API for a credential and turns every outcome into
 * either a deserialized response or an InvalidOperationException carrying a user-facing message.
 * The Get, Put and Patch helpers all funnel into SendAsync. SendAsync first asks SicoobOAuthClient
 * for a bearer token, then takes the company's cached mTLS HttpClient, so the token call and the
 * API call share one client. A 401 drops the cached token and repeats the request once.
 * Rate-limit, unavailable and other server errors collapse to one outage message, while 4xx bodies
 * are condensed by ExtrairMensagemErro.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using PDV.Domain.Financeiro;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Wrapper de chamadas à API Pix do Sicoob (v2). Reaproveita o
    /// <see cref="HttpClient"/> mTLS cacheado por empresa, anexa Bearer
    /// + header <c>client_id</c> em todas as requisições.
    ///
    /// Estratégia:
    ///   - 401 → invalida cache do token e refaz a requisição UMA vez.
    ///   - 429/503 → mensagem amigável "Sicoob fora do ar ou inacessível no momento...".
    ///   - Reuso do mesmo HttpClient (mTLS) cuida dos handshakes ↔ certificado obrigatório.
    /// </summary>
    public sealed class SicoobApiClient
    {
        /// <summary>
        /// Source of bearer tokens for every request; SendAsync also uses it to invalidate the
        /// cached token after a 401.
        /// </summary>
        private readonly SicoobOAuthClient _oauth;

        public SicoobApiClient(SicoobOAuthClient oauth)
        {
            _oauth = oauth;
        }

        /// <summary>
        /// All three verbs delegate to SendAsync; GET passes a null body, so no Content is attached
        /// to the request.
        /// </summary>
        public Task<TResponse> GetAsync<TResponse>(BancoApiCredencial credencial, string pathRelativo, CancellationToken ct = default)
            => SendAsync<TResponse>(credencial, HttpMethod.Get, pathRelativo, null, ct);

        public Task<TResponse> PutAsync<TRequest, TResponse>(BancoApiCredencial credencial, string pathRelativo, TRequest body, CancellationToken ct = default)
            => SendAsync<TResponse>(credencial, HttpMethod.Put, pathRelativo, body, ct);

        /// <summary>
        /// PATCH is built from its method name string and otherwise gets the same request shape as
        /// PUT.
        /// </summary>
        public Task<TResponse> PatchAsync<TRequest, TResponse>(BancoApiCredencial credencial, string pathRelativo, TRequest body, CancellationToken ct = default)
            => SendAsync<TResponse>(credencial, new HttpMethod("PATCH"), pathRelativo, body, ct);

        // ─── CORE ──────────────────────────────────────────────────────────

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy(processDictionaryKeys: true, overrideSpecifiedNames: false)
            },
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>
        /// jaRetentou is false on outside calls and true only on the single retry after a 401,
        /// which stops the re-authentication from looping.
        /// </summary>
        private async Task<TResponse> SendAsync<TResponse>(
            BancoApiCredencial credencial, HttpMethod method, string pathRelativo,
            object body, CancellationToken ct, bool jaRetentou = false)
        {
            // The token is fetched before the try block, so token failures reach the caller with
            // SicoobOAuthClient's own messages rather than the ones below.
            var token = await _oauth.ObterTokenAsync(credencial, ct).ConfigureAwait(false);
            var http = SicoobMtlsHttpClientFactory.GetHttpClientComMtls(credencial.EmpresaId);

            // Trimming both sides makes the join ignore stray slashes: a base ending in "/v2" plus
            // "/cob/abc" gives ".../v2/cob/abc" with exactly one separator.
            var path = SicoobConstants.BaseUrlPix(credencial.Ambiente).TrimEnd('/') + "/" + pathRelativo.TrimStart('/');

            try
            {
                using var request = new HttpRequestMessage(method, path);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // TryAddWithoutValidation sends the underscore-named client_id header as-is,
                // alongside the bearer token.
                request.Headers.TryAddWithoutValidation(SicoobConstants.HeaderClientId, credencial.ClientId);
                request.Headers.Accept.ParseAdd("application/json");

                if (body != null)
                {
                    // Serialized with JsonSettings: camelCase names unless a JsonProperty name is
                    // set, and null properties omitted, so unset optional DTO fields are not sent
                    // at all.
                    var json = JsonConvert.SerializeObject(body, JsonSettings);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                using var response = await http.SendAsync(request, ct).ConfigureAwait(false);

                // First 401 only: the cached token may have been revoked before its local expiry,
                // so it is dropped and the whole request, including a fresh token fetch, is
                // rebuilt recursively. A second 401 falls through to the 4xx handling below.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !jaRetentou)
                {
                    _oauth.InvalidarToken(credencial.Id, credencial.Ambiente);
                    return await SendAsync<TResponse>(credencial, method, pathRelativo, body, ct, jaRetentou: true).ConfigureAwait(false);
                }

                // 429, 503 and 504 are checked before the body is read, so their bodies never
                // reach the user message.
                if ((int)response.StatusCode == 429 || response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable
                    || response.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                    throw new InvalidOperationException(
                        "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.");

                // 204 returns default, which is null for reference response types; callers that
                // need a body must check for null.
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent) return default;

                var raw = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    // Any other server error gets the same outage message; only 400–499 responses
                    // expose the bank's own text, condensed and then wrapped by PixErrors.
                    if ((int)response.StatusCode >= 500)
                        throw new InvalidOperationException(
                            "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.");
                    throw new InvalidOperationException(PixErrors.ApiRetornouErroDetalhado(ExtrairMensagemErro(raw)));
                }

                // An empty success body also yields default instead of a deserialization error.
                if (string.IsNullOrWhiteSpace(raw)) return default;
                try
                {
                    return JsonConvert.DeserializeObject<TResponse>(raw, JsonSettings);
                }
                catch (Exception ex)
                {
                    // Malformed JSON in a success response is wrapped, so callers see a single
                    // exception type.
                    throw new InvalidOperationException("Sicoob retornou erro ao processar a requisição.", ex);
                }
            }
            catch (HttpRequestException hex)
            {
                // Falha de DNS, conexão recusada, handshake TLS quebrado etc
                throw new InvalidOperationException(
                    "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.", hex);
            }
            catch (TaskCanceledException tce) when (!ct.IsCancellationRequested)
            {
                // A TaskCanceledException while the caller's token is not cancelled comes from the
                // HttpClient timeout (30 s, set in the factory). A cancellation by the caller is
                // excluded by the filter and propagates unchanged.
                throw new InvalidOperationException(
                    "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.", tce);
            }
        }

        // ─── erro da API ───────────────────────────────────────────────────

        private static string Truncar(string s, int max)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // Cuts to max characters and appends an ellipsis, so the result can be max + 1 long:
            // "abcdef" with max 3 gives "abc…".
            return s.Length <= max ? s : s.Substring(0, max) + "…";
        }

        /// <summary>
        /// Extrai uma mensagem curta e útil de um corpo de erro da API do Sicoob.
        /// Corpos de erro da API Pix vêm como JSON (ex.: {"mensagens":[{"mensagem":"..."}]}),
        /// e jogar o JSON bruto na tela não ajuda ninguém — extraímos o texto essencial.
        /// </summary>
        internal static string ExtrairMensagemErro(string body)
        {
            // An empty or whitespace body becomes an empty string instead of going to the raw-body
            // fallback.
            if (string.IsNullOrWhiteSpace(body)) return string.Empty;

            try
            {
                // A JSON array or scalar is not a JObject, so it skips every format check and
                // falls back to the raw body.
                var root = JToken.Parse(body) as JObject;
                if (root != null)
                {
                    // Formato Sicoob / Banco do Brasil Pix: { mensagens: [ { codigo, mensagem }... ] }
                    if (root["mensagens"] is JArray arr && arr.Count > 0)
                    {
                        var partes = new System.Collections.Generic.List<string>();
                        foreach (var m in arr)
                        {
                            // Entries without text are skipped, and a code is appended when
                            // present: mensagem "Valor inválido" with codigo "V01" becomes "Valor
                            // inválido (código V01)".
                            var texto = (string?)m["mensagem"];
                            var codigo = (string?)m["codigo"];
                            if (!string.IsNullOrWhiteSpace(texto))
                                partes.Add(string.IsNullOrEmpty(codigo) ? texto! : $"{texto} (código {codigo})");
                        }
                        // Several messages are joined with " | " and capped at 400 characters. If
                        // every entry lacked text, the next formats are tried.
                        if (partes.Count > 0) return Truncar(string.Join(" | ", partes), 400)!;
                    }

                    // Formato Swagger do Sicoob: { httpMessage, moreInformation }
                    if (root["httpMessage"] != null)
                    {
                        // Gateway-style error: httpMessage and moreInformation are each optional
                        // and are joined with an em dash.
                        var partes = new System.Collections.Generic.List<string>();
                        var httpMessage = (string?)root["httpMessage"];
                        if (!string.IsNullOrEmpty(httpMessage)) partes.Add(httpMessage!);
                        var moreInfo = (string?)root["moreInformation"];
                        if (!string.IsNullOrEmpty(moreInfo)) partes.Add(moreInfo!);
                        if (partes.Count > 0) return Truncar(string.Join(" — ", partes), 400)!;
                    }

                    // Formatos OAuth / genéricos: { error, error_description }
                    var desc = (string?)root["error_description"];
                    // error_description wins over error when both are present.
                    if (!string.IsNullOrWhiteSpace(desc)) return Truncar(desc!, 400)!;

                    var err = (string?)root["error"];
                    if (!string.IsNullOrWhiteSpace(err)) return Truncar(err!, 400)!;
                }
            }
            catch (JsonException)
            {
                // Corpo não é JSON → cai no fallback abaixo.
            }

            // Reached for non-JSON bodies and for JSON objects that match none of the formats; the
            // raw body is capped at 300 characters.
            return Truncar(body, 300)!;
        }
    }
}
