using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Cria (e cacheia) <see cref="HttpClient"/> com o certificado mTLS A1 da empresa
    /// conectada. Reutilizar a mesma instância garante que o handshake TLS só ocorre
    /// uma vez por sessão por host (boa prática de .NET — sockets persistentes).
    ///
    /// TLS 1.2 (ou superior): a partir de 16/03/2025 o Sicoob exige TLS 1.2 —
    /// versões inferiores de SSL/TLS são depreciadas (PIX_SICOOB.md §1).
    /// </summary>
    public static class SicoobMtlsHttpClientFactory
    {
        /// <summary>
        /// Keyed by EmpresaId only, so every credential and environment of one company shares a
        /// single client and certificate.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HttpClient> _cache =
            new ConcurrentDictionary<string, HttpClient>();

        /// <summary>
        /// Retorna um HttpClient com certificado embutido para a empresa. Cacheado por EmpresaId.
        /// </summary>
        public static HttpClient GetHttpClientComMtls(string empresaId)
        {
            // Rejected before GetOrAdd because ConcurrentDictionary throws on a null key and a
            // blank id cannot load a certificate.
            if (string.IsNullOrWhiteSpace(empresaId))
                throw new ArgumentException("empresaId é obrigatório.", nameof(empresaId));

            // GetOrAdd may run Criar more than once under contention; only one result is stored
            // and any extra client is left undisposed.
            return _cache.GetOrAdd(empresaId, Criar);
        }

        private static HttpClient Criar(string empresaId)
        {
            var cert = PixCertificadoLoader.Load(empresaId);

            // Manual option makes the handler present exactly the certificate added below instead
            // of picking one from the store.
            var handler = new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual,
                CheckCertificateRevocationList = false,
            };
            handler.ClientCertificates.Add(cert);

            // disposeHandler true ties the handler, and so its certificate list, to this client's
            // lifetime in Invalidar.
            var http = new HttpClient(handler, disposeHandler: true)
            {
                Timeout = SicoobConstants.TimeoutHttpDefault,
            };
            // Accept is also set per request by callers; both adds can coexist as duplicate header
            // values.
            http.DefaultRequestHeaders.UserAgent.ParseAdd("CybeviaPDV/1.0 (+pix)");
            http.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

            return http;
        }

        /// <summary>Libera o HttpClient cacheado de uma empresa (útil quando o certificado é substituído).</summary>
        public static void Invalidar(string empresaId)
        {
            // Disposing a removed client can fault requests still running on it; exceptions from
            // Dispose are swallowed.
            if (_cache.TryRemove(empresaId, out var cliente))
            {
                try { cliente.Dispose(); } catch { /* ignora */ }
            }
            // Certificate cache is cleared too so the next Criar reloads a replaced certificate
            // instead of the old one.
            PixCertificadoLoader.Invalidar(empresaId);
        }
    }
}
