/*
 * Posts sync batches to the Gestor v2 endpoints, one for events and one for dead letters, using
 * shared snake_case JSON settings. Both methods read the base URL on each call and send with the
 * token cached in PDVClient.BearerToken. On a 401 they clear that token, call PDVClient.Autenticar
 * and retry once. Event failures raise SyncHttpRespostaException with the status, while
 * dead-letter failures raise HttpRequestException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PDV.Data.Core;
using PDV.Domain.Sync;

namespace PDV.Data.Sync
{
    /// <summary>
    /// Envio do lote ao endpoint v2 de sincronização do Gestor.
    /// </summary>
    public class SyncV2HttpClient
    {
        // Compartilhado entre instâncias (sem socket exhaustion).
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private static readonly JsonSerializerSettings _snake = SyncJson.SnakeCase;

        public async Task<SyncResultadoEnvelopeDto> EnviarEventosAsync(SyncEventoEnvelopeDto envelope, CancellationToken ct)
        {
            string baseUrl = AppInfo.DadosConexaoAPI?.ApiEnderecoServidor;
            if (string.IsNullOrEmpty(baseUrl))
                throw new ApplicationException("Endereço do servidor da API não configurado.");

            string url = CombinarUrl(baseUrl, "pdv/v2/sync/eventos");
            // The body is serialized once, so the retry after a 401 resends exactly the same JSON.
            string json = JsonConvert.SerializeObject(envelope, _snake);

            var resposta = await EnviarComAuthAsync(url, json, ct);

            // 401 derruba o token em cache e autentica de novo UMA vez.
            if (resposta.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The first response is disposed here because the finally block only disposes the
                // response that replaces it.
                resposta.Dispose();
                PDVClient.BearerToken = null;
                PDVClient.Autenticar();
                // There is just one retry, and a second 401 falls into the error path below.
                resposta = await EnviarComAuthAsync(url, json, ct);
            }

            try
            {
                if (!resposta.IsSuccessStatusCode)
                {
                    int status = (int)resposta.StatusCode;
                    string corpoErro = await resposta.Content.ReadAsStringAsync();
                    // The body is cut to 500 characters, so a 2,000-character error page adds only
                    // 500 to the message.
                    if (!string.IsNullOrEmpty(corpoErro) && corpoErro.Length > 500)
                        corpoErro = corpoErro.Substring(0, 500);
                    throw new SyncHttpRespostaException(status, $"HTTP {status} do Gestor: {corpoErro}");
                }

                string conteudo = await resposta.Content.ReadAsStringAsync();
                var resultado = JsonConvert.DeserializeObject<SyncResultadoEnvelopeDto>(conteudo, _snake);
                // A body that deserializes to null, such as the JSON literal null, yields an empty
                // result envelope rather than null.
                return resultado ?? new SyncResultadoEnvelopeDto();
            }
            finally
            {
                resposta.Dispose();
            }
        }

        /// <summary>
        /// Envia o lote de dead-letters ao endpoint v2 de dead-letters.
        /// </summary>
        public async Task EnviarDeadLettersAsync(SyncDeadLetterEnvelopeDto envelope, CancellationToken ct)
        {
            string baseUrl = AppInfo.DadosConexaoAPI?.ApiEnderecoServidor;
            if (string.IsNullOrEmpty(baseUrl))
                throw new ApplicationException("Endereço do servidor da API não configurado.");

            string url = CombinarUrl(baseUrl, "pdv/v2/sync/deadletters");
            string json = JsonConvert.SerializeObject(envelope, _snake);

            var resposta = await EnviarComAuthAsync(url, json, ct);

            if (resposta.StatusCode == HttpStatusCode.Unauthorized)
            {
                resposta.Dispose();
                PDVClient.BearerToken = null;
                PDVClient.Autenticar();
                resposta = await EnviarComAuthAsync(url, json, ct);
            }

            try
            {
                resposta.EnsureSuccessStatusCode();
            }
            finally
            {
                resposta.Dispose();
            }
        }

        private async Task<HttpResponseMessage> EnviarComAuthAsync(string url, string json, CancellationToken ct)
        {
            // A fresh request is built on every call because an HttpRequestMessage cannot be sent
            // twice, and this is what lets the 401 retry reuse this method.
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            // With no cached token the request goes out with no Authorization header, and the 401
            // that follows drives the callers' re-authentication.
            if (!string.IsNullOrEmpty(PDVClient.BearerToken))
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", PDVClient.BearerToken);
            return await _http.SendAsync(req, ct);
        }

        private static string CombinarUrl(string baseUrl, string rota)
        {
            // Both sides are trimmed so the slash is neither doubled nor missing: "srv/api/" and
            // "/pdv/v2/sync/eventos" give "srv/api/pdv/v2/sync/eventos".
            return baseUrl.TrimEnd('/') + "/" + rota.TrimStart('/');
        }
    }

    /// <summary>
    /// Falha HTTP do envio v2, com o status HTTP tipado.
    /// </summary>
    public class SyncHttpRespostaException : Exception
    {
        /// <summary>
        /// Holds the numeric status of the failed event batch, for example 500, or 401 if it
        /// persisted after the retry.
        /// </summary>
        public int StatusCode { get; }

        public SyncHttpRespostaException(int statusCode, string mensagem) : base(mensagem)
        {
            StatusCode = statusCode;
        }
    }
}
