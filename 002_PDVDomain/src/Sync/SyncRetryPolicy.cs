/*
 * Sets retry timing and failure handling for sync sends. BackoffBaseSegundos maps an attempt
 * number onto a fixed step table with an 1800-second ceiling. ProximoBackoff spreads that delay by
 * up to ten percent either way, using a sample the caller supplies. The classifiers turn HTTP
 * codes or transport failures into a category and say whether the failure counts as an attempt.
 */
using System;

namespace PDV.Domain.Sync
{
    public static class SyncRetryPolicy
    {
        public const int BackoffTetoSegundos = 1800;
        public const double JitterAmplitude = 0.10;

        private static readonly int[] BackoffSegundos = { 5, 15, 45, 120, 300, 900 };

        /// <summary>
        /// Attempt 0 or below uses the first step. Attempt 3 gives 45 seconds, and attempts past
        /// the table, such as 7, give 1800.
        /// </summary>
        public static int BackoffBaseSegundos(int tentativa)
        {
            if (tentativa <= 0)
            {
                return BackoffSegundos[0];
            }

            if (tentativa <= BackoffSegundos.Length)
            {
                return BackoffSegundos[tentativa - 1];
            }

            return BackoffTetoSegundos;
        }

        public static TimeSpan ProximoBackoff(int tentativa, double amostraJitter)
        {
            // A sample from 0 to 1 gives a factor from 0.9 to 1.1. For example, sample 0.75 on
            // attempt 2 gives 1.05 × 15 = 15.75 seconds.
            var fator = 1.0 + ((amostraJitter * (2 * JitterAmplitude)) - JitterAmplitude);
            var segundos = BackoffBaseSegundos(tentativa) * fator;
            // Clamping after jitter keeps ceiling-level attempts at or below 1800 seconds, even
            // with a high sample.
            segundos = Math.Min(BackoffTetoSegundos, segundos);
            return TimeSpan.FromSeconds(segundos);
        }

        public static bool RejeicaoEhTerminal(string categoria)
        {
            return categoria == SyncErrorCategoria.Validacao.ToString()
                || categoria == SyncErrorCategoria.RegraNegocio.ToString()
                || categoria == SyncErrorCategoria.Duplicidade.ToString()
                || categoria == SyncErrorCategoria.CadastroAusente.ToString();
        }

        public static SyncClassificacaoFalha ClassificarRespostaHttp(int statusCode)
        {
            // Only 401 is Autenticacao and any code of 500 or above is Infraestrutura; neither
            // counts an attempt. Every other code, such as 400 or 404, counts as a Validacao
            // attempt.
            if (statusCode == 401)
            {
                return new SyncClassificacaoFalha(SyncErrorCategoria.Autenticacao.ToString(), contaTentativa: false);
            }

            if (statusCode >= 500)
            {
                return new SyncClassificacaoFalha(SyncErrorCategoria.Infraestrutura.ToString(), contaTentativa: false);
            }

            return new SyncClassificacaoFalha(SyncErrorCategoria.Validacao.ToString(), contaTentativa: true);
        }

        /// <summary>
        /// Both transport failures skip the attempt count; only the category differs.
        /// </summary>
        public static SyncClassificacaoFalha ClassificarFalhaTransporte(bool ehTimeout)
        {
            if (!ehTimeout)
            {
                return new SyncClassificacaoFalha(SyncErrorCategoria.Comunicacao.ToString(), contaTentativa: false);
            }

            return new SyncClassificacaoFalha(SyncErrorCategoria.Timeout.ToString(), contaTentativa: false);
        }

        /// <summary>
        /// Every category except OrdemDependencia counts an attempt, null included.
        /// </summary>
        public static bool RejeicaoRetentavelContaTentativa(string categoria)
        {
            return categoria != SyncErrorCategoria.OrdemDependencia.ToString();
        }
    }

    public struct SyncClassificacaoFalha
    {
        public SyncClassificacaoFalha(string categoria, bool contaTentativa)
        {
            Categoria = categoria;
            ContaTentativa = contaTentativa;
        }

        public string Categoria { get; }

        public bool ContaTentativa { get; }
    }
}
