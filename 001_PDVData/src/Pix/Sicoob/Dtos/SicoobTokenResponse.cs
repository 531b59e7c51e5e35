using Newtonsoft.Json;

namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// DTO para resposta do token OAuth 2.0 do Sicoob
    /// </summary>
    public sealed class SicoobTokenResponse
    {
        /// <summary>
        /// Token de acesso
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Tempo de expiração em segundos
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Tipo de token
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Escopo do token
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
