using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace PDV.Data.Pix
{
    /// <summary>
    /// Gera o id único (txid) da cobrança PIX conforme BACEN: alfanumérico 26-35 chars, único por credencial/conta.
    /// Formato: prefixo (empresa) + base36(timestamp ms) + base36(aleatório), ajustado para 26-35 chars.
    /// </summary>
    public static class PixTxIdGenerator
    {
        public const string DEFAULT_PREFIXO = "PDV";
        /// <summary>
        /// A 3-char prefix plus an 8-char millisecond timestamp leaves 19 random chars, giving 30
        /// in total.
        /// </summary>
        private const int TARGET_LEN = 30; // entre 26 e 35 — meio do range é mais seguro

        /// <summary>
        /// The same 36 symbols drive both the timestamp encoding and the random part, so every
        /// generated txid passes the VALIDO pattern.
        /// </summary>
        private const string ALFABETO = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"; // base36 uppercase, facilita leitura em logs do banco/terminal

        private static readonly Regex VALIDO = new Regex(@"^[A-Za-z0-9._\-~]{26,35}$", RegexOptions.Compiled);

        /// <summary>
        /// Gera um txid único. <paramref name="prefixo"/> identifica a empresa/loja emissora (até 5 chars alfanuméricos maiúsculos).
        /// </summary>
        public static string Gerar(string prefixo = DEFAULT_PREFIXO)
        {
            prefixo = NormalizarPrefixo(prefixo);

            // Current Unix milliseconds are 8 digits in base36, and stay that long for a very long
            // time.
            var timestamp = ToBase36(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            var restante = TARGET_LEN - prefixo.Length - timestamp.Length;
            // At least 8 random chars always, even if the prefix and timestamp take up the whole
            // target length.
            var random = AleatorioBase(Math.Max(8, restante)); // garante parte aleatória pra evitar colisão no mesmo ms
            var candidato = prefixo + timestamp + random;

            // garante o mínimo de 26 chars
            if (candidato.Length < 26)
                candidato += AleatorioBase(26 - candidato.Length);

            // Cutting at 35 removes random chars from the end first, keeping the prefix and
            // timestamp.
            if (candidato.Length > 35)
                candidato = candidato.Substring(0, 35);

            return candidato;
        }

        /// <summary>Valida formato BACEN do txid (alfanumérico + permitidos, 26-35 chars).</summary>
        public static bool IsValido(string txid) =>
            !string.IsNullOrWhiteSpace(txid) && VALIDO.IsMatch(txid);

        private static string NormalizarPrefixo(string prefixo)
        {
            if (string.IsNullOrWhiteSpace(prefixo)) return DEFAULT_PREFIXO;
            var limpo = new string(prefixo.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (limpo.Length == 0) return DEFAULT_PREFIXO;
            // For example, "loja-01" becomes "LOJA0" after symbols are removed, it is uppercased
            // and cut to 5 chars.
            return limpo.Length > 5 ? limpo.Substring(0, 5) : limpo;
        }

        private static string ToBase36(long value)
        {
            // Negative input is made positive, so ToBase36 never emits a sign character.
            if (value < 0) value = -value;
            if (value == 0) return "0";

            var sb = new StringBuilder();
            while (value > 0)
            {
                sb.Insert(0, ALFABETO[(int)(value % 36)]);
                value /= 36;
            }
            return sb.ToString();
        }

        private static string AleatorioBase(int len)
        {
            if (len <= 0) return string.Empty;
            var bytes = new byte[len];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            var sb = new StringBuilder(len);
            for (int i = 0; i < len; i++)
                sb.Append(ALFABETO[bytes[i] % ALFABETO.Length]);
            return sb.ToString();
        }
    }
}
