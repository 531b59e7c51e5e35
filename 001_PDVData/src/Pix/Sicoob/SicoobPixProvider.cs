/*
 * Maps domain charge requests to the bank's immediate-charge API and maps its responses back to
 * domain results. Creation sends PUT cob/{txid} with the caller-chosen txid, lookup sends GET to
 * the same path, and cancellation sends PATCH with a removal status. All three go through
 * SicoobApiClient, which handles tokens, the 401 retry and error messages. Outgoing text is
 * truncated to fixed lengths and amounts are formatted as invariant two-decimal strings. Incoming
 * amounts are parsed back leniently, with defaults for missing fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PDV.Data.Pix.Sicoob.Dtos;
using PDV.Domain.Financeiro;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Provedor de cobrança Pix para o Sicoob.
    /// Conversão Domínio ↔ Wire é isolada aqui — Application não vê detalhes do banco.
    /// </summary>
    public sealed class SicoobPixProvider
    {
        /// <summary>
        /// Does all the HTTP work; this class only validates, maps and interprets.
        /// </summary>
        private readonly SicoobApiClient _api;

        public string CodigoBanco => SicoobConstants.CodigoBanco;

        public SicoobPixProvider(SicoobApiClient api)
        {
            _api = api;
        }

        public async Task<PixCobrancaCriada> CriarCobrancaImediataAsync(
            BancoApiCredencial cred, PixCobrancaInput input, CancellationToken ct = default)
        {
            // Input is checked before any network call, so a zero or negative amount is rejected
            // here rather than by the bank.
            if (input == null) throw new ArgumentNullException(nameof(input));
            if (string.IsNullOrWhiteSpace(input.TxId)) throw new ArgumentException("TxId é obrigatório.", nameof(input));
            if (string.IsNullOrWhiteSpace(input.ChavePix)) throw new ArgumentException("ChavePix é obrigatória.", nameof(input));
            if (input.Valor <= 0) throw new ArgumentException("Valor deve ser maior que zero.", nameof(input));

            // Expiracao passes through unchecked, and Valor 10.5m becomes "10.50". A blank
            // SolicitacaoPagador becomes null so it is omitted from the JSON, and a longer one is
            // cut to 140 characters.
            var req = new SicoobPixCobRequest
            {
                Calendario = new SicoobPixCalendario { Expiracao = input.ExpiracaoSegundos },
                Valor = new SicoobPixValor { Original = FormatarValor(input.Valor) },
                Chave = input.ChavePix,
                SolicitacaoPagador = string.IsNullOrWhiteSpace(input.SolicitacaoPagador) ? null : Truncar(input.SolicitacaoPagador, 140),
                Devedor = MapDevedor(input.Devedor),
                InfoAdicionais = MapInfoAdicionais(input.InfoAdicionais)
            };

            // The txid is percent-escaped so it fills exactly one path segment.
            var path = $"cob/{Uri.EscapeDataString(input.TxId)}";
            var resp = await _api.PutAsync<SicoobPixCobRequest, SicoobPixCobResponse>(cred, path, req, ct).ConfigureAwait(false);

            // Also covers a 204 or an empty body, for which the client returns null.
            if (resp == null || string.IsNullOrEmpty(resp.TxId))
                throw new InvalidOperationException("Sicoob retornou erro ao processar a requisição.");

            // Response values win, with fallbacks: status ATIVA, Loc.Location before the top-level
            // Location, the input amount when Original is missing or unparseable, the current UTC
            // time for creation, and the requested expiry when the returned one is absent or zero.
            // RawResponseJson re-serializes the response with the client's settings, so null
            // fields are absent from it.
            return new PixCobrancaCriada
            {
                TxId = resp.TxId!,
                Status = resp.Status ?? "ATIVA",
                BrCode = resp.BrCodeEfetivo(),
                Location = resp.Loc?.Location ?? resp.Location,
                Valor = ParseValor(resp.Valor?.Original) ?? input.Valor,
                Criacao = resp.Calendario?.Criacao ?? DateTime.UtcNow,
                ExpiracaoSegundos = resp.Calendario?.Expiracao > 0 ? resp.Calendario!.Expiracao : input.ExpiracaoSegundos,
                RawResponseJson = JsonConvert.SerializeObject(resp, SicoobApiClient.JsonSettings),
            };
        }

        public async Task<PixCobrancaConsulta> ConsultarCobrancaAsync(
            BancoApiCredencial cred, string txId, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(txId)) throw new ArgumentException("TxId é obrigatório.", nameof(txId));

            var path = $"cob/{Uri.EscapeDataString(txId)}";
            var resp = await _api.GetAsync<SicoobPixCobResponse>(cred, path, ct).ConfigureAwait(false);
            if (resp == null || string.IsNullOrEmpty(resp.TxId))
                throw new InvalidOperationException("Sicoob retornou erro ao processar a requisição.");

            // A missing pix list gives an empty list; null entries map to null and are filtered
            // out.
            var recebidos = (resp.Pix ?? new List<SicoobPixRecebido>())
                .Select(MapPixRecebido)
                .Where(p => p != null)
                .ToList();

            // Unlike creation there is no input amount to fall back on, so an unparseable value
            // becomes 0.
            return new PixCobrancaConsulta
            {
                TxId = resp.TxId!,
                Status = resp.Status ?? "ATIVA",
                Valor = ParseValor(resp.Valor?.Original) ?? 0m,
                Pix = recebidos!,
                RawResponseJson = JsonConvert.SerializeObject(resp, SicoobApiClient.JsonSettings),
                // Reidrata o copia-e-cola na consulta também (defensivo). API pode devolver
                // o BR Code em http.brcode em vez de pixCopiaECola.
                BrCode = resp.BrCodeEfetivo(),
            };
        }

        public async Task CancelarCobrancaAsync(
            BancoApiCredencial cred, string txId, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(txId)) throw new ArgumentException("TxId é obrigatório.", nameof(txId));

            var path = $"cob/{Uri.EscapeDataString(txId)}";
            // Cancellation is a status revision on the same cob resource, not a DELETE.
            var body = new SicoobPixRevisaoRequest { Status = "REMOVIDA_PELO_USUARIO_RECEBEDOR" };

            // Sicoob devolve a cob no PATCH (com status atualizado) — descartamos o corpo
            // aqui e mantemos o contrato do provedor: só sucesso/falha ao Application.
            await _api.PatchAsync<SicoobPixRevisaoRequest, SicoobPixCobResponse>(cred, path, body, ct)
                .ConfigureAwait(false);
        }

        // ─── conversões Domínio → Wire ────────────────────────────────────

        private static SicoobPixDevedor? MapDevedor(PixDevedor? devedor)
        {
            // No debtor is sent unless the document contains at least one digit.
            if (devedor == null || string.IsNullOrWhiteSpace(devedor.Documento)) return null;

            // Punctuation is stripped, so "123.456.789-09" becomes "12345678909". IsCnpj alone
            // decides whether the digits go to Cpf or Cnpj; the length is not checked.
            var apenasDigitos = SoDigitos(devedor.Documento);
            if (string.IsNullOrEmpty(apenasDigitos)) return null;

            return new SicoobPixDevedor
            {
                Cpf = devedor.IsCnpj ? null : apenasDigitos,
                Cnpj = devedor.IsCnpj ? apenasDigitos : null,
                Nome = string.IsNullOrWhiteSpace(devedor.Nome) ? null : Truncar(devedor.Nome!.Trim(), 200)
            };
        }

        private static List<SicoobPixInfoAdicional>? MapInfoAdicionais(IReadOnlyList<PixInfoAdicional>? origem)
        {
            // Null or empty input returns null, so the field is omitted. If every item is filtered
            // out, an empty list is sent instead.
            if (origem == null || origem.Count == 0) return null;

            // Items lacking a name or value are dropped before the cap of 50 is applied. Names are
            // then cut to 50 characters and values to 200.
            return origem
                .Where(i => i != null && !string.IsNullOrWhiteSpace(i.Nome) && !string.IsNullOrWhiteSpace(i.Valor))
                .Take(50)
                .Select(i => new SicoobPixInfoAdicional { Nome = Truncar(i.Nome, 50), Valor = Truncar(i.Valor, 200) })
                .ToList();
        }

        private static PixRecebido? MapPixRecebido(SicoobPixRecebido item)
        {
            if (item == null) return null;
            // The document prefers the payer's CNPJ and falls back to the CPF; PagadorIsCnpj
            // repeats the same test.
            var documento = !string.IsNullOrEmpty(item.Pagador?.Cnpj) ? item.Pagador!.Cnpj : item.Pagador?.Cpf;

            // A missing amount becomes 0 and a missing time becomes the current UTC time.
            return new PixRecebido
            {
                EndToEndId = item.EndToEndId,
                TxId = item.TxId,
                Valor = ParseValor(item.Valor) ?? 0m,
                Horario = item.Horario ?? DateTime.UtcNow,
                PagadorDocumento = documento,
                PagadorIsCnpj = !string.IsNullOrEmpty(item.Pagador?.Cnpj),
                PagadorNome = item.Pagador?.Nome
            };
        }

        // ─── helpers ─────────────────────────────────────────────────────

        internal static string FormatarValor(decimal v) => v.ToString("F2", CultureInfo.InvariantCulture);
        /// <summary>
        /// Uses invariant culture with NumberStyles.Number, so "10.50" parses to 10.50. Blank or
        /// non-numeric text yields null, and callers pick their own default.
        /// </summary>
        internal static decimal? ParseValor(string? s)
            => string.IsNullOrWhiteSpace(s) ? (decimal?)null :
               (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : (decimal?)null);

        private static string SoDigitos(string s) => new string(s.Where(char.IsDigit).ToArray());
        /// <summary>
        /// Unlike the client's Truncar, no ellipsis is appended, so the result never exceeds max.
        /// </summary>
        private static string Truncar(string s, int max) => string.IsNullOrEmpty(s) || s.Length <= max ? s : s.Substring(0, max);
    }
}
