/*
 * Obtains OAuth2 client-credentials access tokens for Pix calls and keeps them in a process-wide
 * cache keyed by credential id and environment. ObterTokenAsync returns a cached token while it
 * has more than 5 s left. Otherwise it decrypts the stored secret, posts a form to the token
 * endpoint over the company's mTLS HttpClient and stores the new token with a shortened lifetime.
 * SicoobApiClient calls InvalidarToken after a 401 so the next request fetches a fresh token. A
 * TLS handshake failure also discards the company's cached HttpClient and certificate, so the next
 * attempt rebuilds them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PDV.Data.Extensions;
using PDV.Data.Pix.Sicoob.Dtos;
using PDV.Domain.Financeiro;
using PDV.Domain.Enum;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Cliente OAuth2 (Client Credentials) do Sicoob para emissão de tokens Pix.
    /// Cache em memória por (CredencialId, Ambiente) com renovação 30 s antes do vencimento.
    /// </summary>
    public sealed class SicoobOAuthClient
    {
        /// <summary>
        /// Static, so every instance shares the same tokens; there is one entry per (credential,
        /// environment) pair.
        /// </summary>
        private static readonly ConcurrentDictionary<TokenKey, CachedToken> _cache =
            new ConcurrentDictionary<TokenKey, CachedToken>();

        /// <summary>
        /// Obtém um access_token válido para a credencial e ambiente informados.
        /// Reutiliza token em cache se ainda não vencido (com margem de 5 s para clock skew).
        /// </summary>
        /// <exception cref="InvalidOperationException">Quando banco recusa as credenciais.</exception>
        public async Task<string> ObterTokenAsync(BancoApiCredencial credencial, CancellationToken ct = default)
        {
            if (credencial == null) throw new ArgumentNullException(nameof(credencial));

            var key = new TokenKey
            {
                CredencialId = credencial.Id,
                Ambiente = credencial.Ambiente
            };

            // The stored expiry already includes a 30 s margin from issue time, and 5 s more is
            // required here, so a 270 s entry is reused for about 265 s.
            if (_cache.TryGetValue(key, out var cached) && cached.ExpiraEm > DateTime.UtcNow.AddSeconds(5))
                return cached.AccessToken;

            // The secret is stored encrypted and is decrypted into a local only for this request.
            var clientSecret = string.Empty;
            if (!string.IsNullOrEmpty(credencial.ClientSecretProtegido))
            {
                try { clientSecret = CryptoExt.Decrypt(credencial.ClientSecretProtegido); }
                catch { clientSecret = string.Empty; }
            }

            // This is the same cached per-company client the API calls use, so the token endpoint
            // also receives the client certificate.
            var http = SicoobMtlsHttpClientFactory.GetHttpClientComMtls(credencial.EmpresaId);

            // The scope requests every permission listed in ScopesPix, so one token serves
            // charges, due-date charges, webhooks and payload locations.
            var form = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("grant_type", "client_credentials"),
                new KeyValuePair<string, string>("client_id", credencial.ClientId),
                new KeyValuePair<string, string>("client_secret", clientSecret ?? string.Empty),
                new KeyValuePair<string, string>("scope", SicoobConstants.ScopesPix),
            });

            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Post, SicoobConstants.TokenUrl)
                {
                    Content = form,
                };
                req.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                using var resp = await http.SendAsync(req, ct).ConfigureAwait(false);
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Any non-success status maps to one credential-rejection message, whatever the
                // body says.
                if (!resp.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException("Sicoob recusou as credenciais (client_id/secret/scopes ou certificado mTLS).");
                }

                SicoobTokenResponse? dto;
                try { dto = JsonConvert.DeserializeObject<SicoobTokenResponse>(body); }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Sicoob recusou as credenciais (client_id/secret/scopes ou certificado mTLS).", ex);
                }

                // A successful response without access_token is also treated as a rejection.
                if (dto == null || string.IsNullOrEmpty(dto.AccessToken))
                    throw new InvalidOperationException("Sicoob recusou as credenciais (client_id/secret/scopes ou certificado mTLS).");

                // Lifetime is min(ttl − 30, 270) seconds. expires_in 300 gives 270, and expires_in
                // 120 gives 90. A missing or zero expires_in falls back to 300 and so also gives
                // 270.
                var ttl = dto.ExpiresIn > 0 ? dto.ExpiresIn : SicoobConstants.TokenTtlRealSegundos;
                var expiraEm = DateTime.UtcNow.AddSeconds(Math.Min(
                    ttl - 30,                                           // margem de 30 s
                    SicoobConstants.TokenCacheTtlSegundos               // não passar de TokenCacheTtl=270s
                ));

                // Indexer assignment overwrites any stale entry. Concurrent callers that missed
                // the cache can each fetch a token, and the last write is kept.
                _cache[key] = new CachedToken
                {
                    AccessToken = dto.AccessToken!,
                    ExpiraEm = expiraEm
                };

                return dto.AccessToken!;
            }
            catch (HttpRequestException hex)
            {
                // Um handshake mTLS falho (certificado revogado no servidor, p.ex. após um
                // refresh de cert) deixa um HttpClient “capenga” cacheado — reconstruímos.
                if (EhFalhaTlsHandshake(hex))
                {
                    // Disposes the company's cached HttpClient and clears its certificate cache,
                    // so the next call reloads the certificate. The token entry is dropped as
                    // well.
                    SicoobMtlsHttpClientFactory.Invalidar(credencial.EmpresaId);
                    _cache.TryRemove(key, out _);
                }

                throw new InvalidOperationException(
                    "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.", hex);
            }
            catch (TaskCanceledException tce) when (!ct.IsCancellationRequested)
            {
                // Reached on a timeout while the caller has not cancelled; a cancellation by the
                // caller is not caught and propagates as is.
                throw new InvalidOperationException(
                    "Sicoob fora do ar ou inacessível no momento. Verifique a conexão e tente novamente.", tce);
            }
        }

        /// <summary>Remove tokens em cache (uso em "Testar conexão" e em refresh).</summary>
        public void InvalidarToken(string credencialId, BankingAmbientePDV ambiente)
        {
            // Removes only the entry for this credential and environment; other environments of
            // the same credential keep their tokens.
            var key = new TokenKey { CredencialId = credencialId, Ambiente = ambiente };
            _cache.TryRemove(key, out _);
        }

        /// <summary>Indica se a causa raiz da exceção é uma falha de handshake TLS/SSL (cert rejeitado).</summary>
        private static bool EhFalhaTlsHandshake(HttpRequestException ex)
        {
            // Walks the InnerException chain because the AuthenticationException from the TLS
            // layer can be nested at any depth under the HttpRequestException.
            Exception? atual = ex;
            while (atual != null)
            {
                if (atual is System.Security.Authentication.AuthenticationException)
                    return true;
                atual = atual.InnerException;
            }
            return false;
        }

        // ─── interno ─────────────────────────────────────────────────────

        private struct TokenKey : IEquatable<TokenKey>
        {
            public string CredencialId;
            public BankingAmbientePDV Ambiente;

            /// <summary>
            /// Value equality on both fields makes the struct usable as a dictionary key; the hash
            /// combines the same two fields through a tuple.
            /// </summary>
            public bool Equals(TokenKey o) => CredencialId == o.CredencialId && Ambiente == o.Ambiente;
            public override bool Equals(object? o) => o is TokenKey k && Equals(k);
            public override int GetHashCode() => (CredencialId, Ambiente).GetHashCode();
        }

        private sealed class CachedToken
        {
            public string? AccessToken;
            public DateTime ExpiraEm;
        }
    }
}
