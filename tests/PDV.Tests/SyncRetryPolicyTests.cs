/*
 * Pins down the numbers and rules of SyncRetryPolicy. It covers the base backoff per attempt, the
 * jitter applied to it and its cap, the category and attempt counting for each HTTP status and
 * transport failure, and which rejection categories end retrying.
 */
using System;
using PDV.Domain.Sync;
using Xunit;

namespace PDV.Tests
{
    public class SyncRetryPolicyTests
    {
        [Theory]
        [InlineData(0, 5)]
        [InlineData(3, 45)]
        [InlineData(7, 1800)]
        public void BackoffCresceAteOTeto(int tentativa, int segundos)
        {
            // The base delay grows with the attempt number: 5 s at attempt 0, 45 s at attempt 3,
            // and already capped at 1800 s by attempt 7.
            Assert.Equal(segundos, SyncRetryPolicy.BackoffBaseSegundos(tentativa));
        }

        [Fact]
        public void JitterVariaDezPorCentoEORespeitaOTeto()
        {
            // A jitter factor of 0 takes 10% off the 45 s base of attempt 3, giving 40.5 s. A
            // factor of 1.0 at attempt 9 still stays at the 1800 s cap.
            Assert.Equal(TimeSpan.FromSeconds(40.5), SyncRetryPolicy.ProximoBackoff(3, 0));
            Assert.Equal(TimeSpan.FromSeconds(1800), SyncRetryPolicy.ProximoBackoff(9, 1.0));
        }

        [Fact]
        public void ClassificaRespostasHttpEFalhasDeTransporte()
        {
            // 401 and 503 do not spend an attempt, while 404 is a validation failure that does.
            var auth = SyncRetryPolicy.ClassificarRespostaHttp(401);
            Assert.Equal("Autenticacao", auth.Categoria);
            Assert.False(auth.ContaTentativa);

            var infra = SyncRetryPolicy.ClassificarRespostaHttp(503);
            Assert.Equal("Infraestrutura", infra.Categoria);
            Assert.False(infra.ContaTentativa);

            var validacao = SyncRetryPolicy.ClassificarRespostaHttp(404);
            Assert.Equal("Validacao", validacao.Categoria);
            Assert.True(validacao.ContaTentativa);

            Assert.Equal("Timeout", SyncRetryPolicy.ClassificarFalhaTransporte(true).Categoria);
            Assert.Equal("Comunicacao", SyncRetryPolicy.ClassificarFalhaTransporte(false).Categoria);
        }

        [Fact]
        public void CategoriasTerminaisERetentaveis()
        {
            // Validacao and CadastroAusente are terminal; Infraestrutura is not. OrdemDependencia
            // retries without spending an attempt, while Fiscal spends one.
            Assert.True(SyncRetryPolicy.RejeicaoEhTerminal("Validacao"));
            Assert.True(SyncRetryPolicy.RejeicaoEhTerminal("CadastroAusente"));
            Assert.False(SyncRetryPolicy.RejeicaoEhTerminal("Infraestrutura"));
            Assert.False(SyncRetryPolicy.RejeicaoRetentavelContaTentativa("OrdemDependencia"));
            Assert.True(SyncRetryPolicy.RejeicaoRetentavelContaTentativa("Fiscal"));
        }
    }
}
