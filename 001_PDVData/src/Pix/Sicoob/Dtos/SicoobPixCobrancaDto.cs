using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// Request PUT /cob/{txid}. Conforme PIX_SICOOB.md §4.1.
    /// </summary>
    public sealed class SicoobPixCobRequest
    {
        /// <summary>
        /// Names are serialized camelCase through SicoobApiClient.JsonSettings, and null properties
        /// are omitted.
        /// </summary>
        public SicoobPixCalendario? Calendario { get; set; }
        public SicoobPixDevedor?    Devedor    { get; set; }
        public SicoobPixValor?      Valor      { get; set; }
        public string?              Chave      { get; set; }
        public string?              SolicitacaoPagador { get; set; }
        public List<SicoobPixInfoAdicional>? InfoAdicionais { get; set; }
    }

    /// <summary>
    /// The response uses SicoobPixCalendarioResponse, which adds Criacao.
    /// </summary>
    public sealed class SicoobPixCalendario
    {
        /// <summary>Em segundos.</summary>
        public int Expiracao { get; set; }
    }

    public sealed class SicoobPixDevedor
    {
        public string? Cpf  { get; set; }
        public string? Cnpj { get; set; }
        public string? Nome { get; set; }
    }

    public sealed class SicoobPixValor
    {
        /// <summary>Decimal como string com 2 casas (formato F2 InvariantCulture).</summary>
        public string? Original { get; set; }
    }

    public sealed class SicoobPixInfoAdicional
    {
        public string? Nome  { get; set; }
        public string? Valor { get; set; }
    }

    /// <summary>
    /// Resposta de PUT/GET /cob.
    /// </summary>
    public sealed class SicoobPixCobResponse
    {
        /// <summary>
        /// Explicit name because camelCase would produce "txId" rather than "txid".
        /// </summary>
        [JsonProperty("txid")]
        public string?   TxId   { get; set; }
        public string?   Status { get; set; }

        public SicoobPixCalendarioResponse? Calendario { get; set; }
        public SicoobPixValor?   Valor   { get; set; }
        public string?           Chave   { get; set; }
        public string?           SolicitacaoPagador { get; set; }
        public SicoobPixLoc?     Loc     { get; set; }
        /// <summary>
        /// Top-level location is a fallback when Loc.Location is absent.
        /// </summary>
        public string?           Location { get; set; }
        public SicoobPixDevedor? Devedor { get; set; }

        /// <summary>
        /// String copia-e-cola (BR Code) — campo canônico do PUT /cob v2 (EMV400-like).
        /// Aceitamos os 3 nomes possíveis para robustez: o Sicoob às vezes varia entre
        /// pixCopiaECola, brcode ou textoImagemQRcode dependendo do contexto.
        /// </summary>
        [JsonProperty("pixCopiaECola")]
        public string?           PixCopiaECola { get; set; }

        [JsonProperty("brcode")]
        public string?           Brcode { get; set; }

        [JsonProperty("textoImagemQRcode")]
        public string?           TextoImagemQRcode { get; set; }

        public List<SicoobPixInfoAdicional>? InfoAdicionais { get; set; }
        /// <summary>
        /// Payments received against the charge; null when none, which the provider treats as an
        /// empty list.
        /// </summary>
        public List<SicoobPixRecebido>?      Pix { get; set; }

        /// <summary>
        /// Escolhe a string do BR Code entre os 3 campos possíveis que o Banco do
        /// Brasil/Sicoob costuma devolver — pixCopiaECola, brcode ou textoImagemQRcode.
        /// </summary>
        public string? BrCodeEfetivo()
        {
            // Priority order matters: pixCopiaECola first, then brcode, then textoImagemQRcode;
            // whitespace-only values count as missing.
            if (!string.IsNullOrWhiteSpace(PixCopiaECola)) return PixCopiaECola;
            if (!string.IsNullOrWhiteSpace(Brcode))        return Brcode;
            if (!string.IsNullOrWhiteSpace(TextoImagemQRcode)) return TextoImagemQRcode;
            return null;
        }
    }

    public sealed class SicoobPixCalendarioResponse
    {
        /// <summary>
        /// Nullable so an absent creation time is told apart from a real one; callers substitute
        /// the current UTC time.
        /// </summary>
        public DateTime? Criacao { get; set; }
        /// <summary>
        /// Zero when absent; callers treat non-positive as missing.
        /// </summary>
        public int       Expiracao { get; set; }
    }
}
