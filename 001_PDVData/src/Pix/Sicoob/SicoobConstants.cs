using System;
using PDV.Domain.Enum;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Endpoints e constantes de protocolo da API Pix do Sicoob.
    /// Fontes: portal.developer.sicoob.com.br e PIX_SICOOB.md na raiz.
    /// </summary>
    public static class SicoobConstants
    {
        /// <summary>Código do banco no Sicoob — 756.</summary>
        public const string CodigoBanco = "756";

        /// <summary>Nome amigável do provedor (mensagens de UI, logs).</summary>
        public const string Nome = "Sicoob";

        /// <summary>URL do endpoint de token OAuth2 (Client Credentials) — Keycloak do Sicoob.</summary>
        public const string TokenUrl = "https://auth.sicoob.com.br/auth/realms/cooperado/protocol/openid-connect/token";

        /// <summary>Tempo padrão de vida do token (5 min = 300 s) conforme protocolo Sicoob.</summary>
        public const int TokenTtlRealSegundos = 300;

        /// <summary>Tempo de cache recomendado pelo Sicoob (4 min 30 s — renova antes de vencer).</summary>
        public const int TokenCacheTtlSegundos = 270;

        /// <summary>Endpoint Pix Sandbox conforme PIX_SICOOB.md §2.</summary>
        public const string SandboxPix = "https://sandbox.sicoob.com.br/sicoob/sandbox/pix/api/v2";

        /// <summary>Endpoint Pix de Produção.</summary>
        public const string ProdPix = "https://api.sicoob.com.br/pix/api/v2";

        /// <summary>Escopos OAuth2 necessários para a operação Pix completa.</summary>
        public const string ScopesPix =
            "cob.read cob.write cobv.read cobv.write lotecobv.read lotecobv.write " +
            "pix.read pix.write webhook.read webhook.write payloadlocation.read payloadlocation.write";

        /// <summary>Header obrigatório em todas as requisições (PIX_SICOOB.md §3.3).</summary>
        public const string HeaderClientId = "client_id";

        /// <summary>Resolve a URL base por ambiente.</summary>
        public static string BaseUrlPix(BankingAmbientePDV ambiente)
            => ambiente == BankingAmbientePDV.Producao ? ProdPix : SandboxPix;

        /// <summary>Timeout padrão das chamadas HTTP ao Sicoob.</summary>
        public static readonly TimeSpan TimeoutHttpDefault = TimeSpan.FromSeconds(30);
    }
}
