/*
 * Wraps one shared Flurl client for the PDV API. InitNewClient checks the connection settings in
 * AppInfo and builds the client for the server address. Autenticar posts the credentials and
 * attaches the returned bearer token. The Get, Post and Put helpers block on their requests and
 * pass each response to ValidarResposta. Because the client accepts any HTTP status,
 * TratarErroResponse turns failed responses into exceptions. InitNewClient must run before any
 * request, since every helper uses Client directly. AlterarTimeout rebuilds the client and
 * reapplies the stored token.
 */
using Flurl.Http;
using Newtonsoft.Json;
using PDV.Data.Domain.Dto;
using PDV.Data.Rest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http.Headers;

namespace PDV.Data.Core
{
    public static class PDVClient
    {
        /// <summary>
        /// Null until InitNewClient runs; the request helpers dereference it without a check.
        /// </summary>
        public static FlurlClient Client;

        /// <summary>
        /// Kept so AlterarTimeout can put the same token on a rebuilt client.
        /// </summary>
        public static string BearerToken { get; set; }

        /// <summary>
        /// Retorna o status da ultima conexão API.
        /// </summary>
        public static bool IsConnected { get; private set; }

        /// <summary>
        /// Reavalia conexão com API.
        /// </summary>
        public static async Task<bool> CheckApiConnectionAsync()
        {
            var connected = await IsApiConnectedAsync();

            if (connected != IsConnected)
            {
                IsConnected = connected;
            }

            return connected;
        }

        private static async Task<bool> IsApiConnectedAsync()
        {
            // A non-success status or any exception, such as an unreachable host or a timeout,
            // counts as disconnected.
            try
            {
                var resultado = await Client
                    .Request("sistema/info")
                    .GetAsync();

                return resultado.ResponseMessage.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inicializa cliente de conexão com a API.
        /// </summary>
        public static void InitNewClient()
        {
            if (Client != null)
            {
                Client.Dispose();
            }

            // The settings are checked in this order, and the first missing value ends
            // initialization with an exception naming it.
            if (AppInfo.DadosConexaoAPI == null)
            {
                throw new Exception($"Sem dados de conexão da API configurado.");
            }

            if (string.IsNullOrEmpty(AppInfo.DadosConexaoAPI.ApiEnderecoServidor))
            {
                throw new Exception($"Servidor não informado");
            }

            if (string.IsNullOrEmpty(AppInfo.DadosConexaoAPI.ApiUsuario))
            {
                throw new Exception($"Usuário da API não informado");
            }

            if (string.IsNullOrEmpty(AppInfo.DadosConexaoAPI.ApiSenha))
            {
                throw new Exception($"Senha do usuário da API não informado");
            }

            if (string.IsNullOrEmpty(AppInfo.DadosConexaoAPI.ApiBancoDados))
            {
                throw new Exception($"Banco de dados da API não informado");
            }

            // AllowAnyHttpStatus keeps Flurl from throwing on error codes, so those responses
            // reach ValidarResposta; the 60-second timeout applies to every request on this
            // client.
            Client = new FlurlClient(AppInfo.DadosConexaoAPI.ApiEnderecoServidor)
                .AllowAnyHttpStatus()
                .WithTimeout(TimeSpan.FromSeconds(60));
        }

        public static T Get<T>(string endpoint)
        {
            return Get<T>(endpoint, null);
        }

        public static T Get<T>(string endpoint, List<Parameter> parametros, bool inicializarNovoCliente = false)
        {
            IFlurlRequest request = Client
                .Request(endpoint);

            if (parametros != null)
            {
                // Parameters with the same name are grouped so they go out as a repeated query
                // key: two entries named id with values 1 and 2 give id=1&id=2.
                foreach (var grupo in parametros.GroupBy(x => x.Name))
                {
                    request.SetQueryParam(grupo.Key, grupo.Select(x => x.Value).ToArray());
                }
            }

            // Blocks with .Result, so a transport failure surfaces wrapped in an
            // AggregateException; errors raised by ValidarResposta are thrown directly.
            var response = request.GetAsync(HttpCompletionOption.ResponseContentRead).Result;

            return ValidarResposta<T>(response);
        }

        public static T Post<T>(string endpoint, object parametros, bool inicializarNovoCliente = false)
        {
            IFlurlRequest request = Client
                .Request(endpoint);

            try
            {
                // GetAwaiter().GetResult() rethrows exceptions unwrapped, unlike the .Result calls
                // in Get and Put.
                var response = request
                    .AllowAnyHttpStatus()
                    .PostJsonAsync(parametros, HttpCompletionOption.ResponseContentRead).GetAwaiter();

                return ValidarResposta<T>(response.GetResult());
            }
            catch (OperationCanceledException)
            {
                return default(T);
            }
        }

        public static T Put<T>(string endpoint, object parametros, bool inicializarNovoCliente = false)
        {
            IFlurlRequest request = Client
                .Request(endpoint);

            var response = request.PutJsonAsync(parametros, HttpCompletionOption.ResponseContentRead).Result;

            return ValidarResposta<T>(response);
        }

        /// <summary>
        /// TratarErroResponse throws on every path, so a non-success status never returns a value
        /// here.
        /// </summary>
        public static T ValidarResposta<T>(IFlurlResponse response, Action metodoPosValidacao = null)
        {
            if (!response.ResponseMessage.IsSuccessStatusCode)
            {
                TratarErroResponse(response);
                return default(T);
            }

            // On success the body is read as JSON and deserialized into T, blocking until it is
            // read.
            var result = response.GetJsonAsync<T>().Result;

            return result;
        }

        public static void TratarErroResponse(IFlurlResponse response)
        {
            // The error body is read first; an empty body falls through to the generic message
            // that carries the status code.
            string stringErro = response.ResponseMessage.Content.ReadAsStringAsync().Result;
            if (!string.IsNullOrEmpty(stringErro))
            {
                // A 401 with a body always gives the fixed permission message, whatever the body
                // contains.
                if (response.ResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception("Sem permissão");
                }
                else
                {
                    // Prefers the Error field of a ResultDto body and falls back to the raw body
                    // text, also when the body is not JSON (plain text or HTML).
                    ResultDto result = null;
                    try { result = JsonConvert.DeserializeObject<ResultDto>(stringErro); } catch (JsonException) { /* corpo sem JSON: fica o texto */ }

                    if (result != null && !string.IsNullOrEmpty(result.Error))
                    {
                        throw new Exception(result.Error);
                    }
                    else
                    {
                        throw new Exception(stringErro);
                    }
                }
            }
            else
            {
                // Reached only when the body is empty: for example, a 500 with no content gives a
                // message ending in 500.
                throw new Exception($"Erro ao enviar requisição, código de retorno da API: {response.StatusCode}");
            }
        }

        /// <summary>
        /// Autentica o usuário da API no Gestor e aplica o token ao cliente.
        /// </summary>
        public static void Autenticar()
        {
            // Goes through Post, so an API error throws here; a cancelled request leaves result
            // and therefore the token null.
            var result = Post<AutenticacaoResultDto>(Const.Endpoints.AUTENTICACAO, new
            {
                Usuario = AppInfo.DadosConexaoAPI.ApiUsuario,
                Senha = AppInfo.DadosConexaoAPI.ApiSenha,
                BancoDados = AppInfo.DadosConexaoAPI.ApiBancoDados
            });

            BearerToken = result?.AccessToken;
            Client.WithOAuthBearerToken(BearerToken);
        }

        public static void AlterarTimeout(TimeSpan timeSpan)
        {
            // Replaces Client with a new instance for the same server, keeping AllowAnyHttpStatus;
            // unlike InitNewClient, it does not check the settings.
            Client = new FlurlClient(AppInfo.DadosConexaoAPI.ApiEnderecoServidor)
                .AllowAnyHttpStatus()
                .WithTimeout(timeSpan);

            // A new client carries no headers, so the stored token has to be applied again.
            Client.WithOAuthBearerToken(BearerToken);
        }
    }
}
