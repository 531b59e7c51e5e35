/*
 * Drives the event outbox end to end. Enfileirar writes an event and its per-terminal sequence
 * number inside one movimento transaction. SyncOutboxRepository then moves rows through the
 * sending, confirmed, error and dead-letter states and keeps an audit trail per event. Enviar
 * wraps one row in an envelope from SyncEnvelopeBuilder and posts it with SyncV2HttpClient. Tests
 * that send open a GestorTeste first and read its Armazem to see what was stored there.
 * SyncModeTests checks how SyncMode.Resolver maps configured text to a mode.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using PDV.Data.Repository;
using PDV.Data.Sync;
using PDV.Domain.Sync;
using Xunit;

namespace PDV.Tests
{
    /// <summary>
    /// F4: outbox de eventos (sync v2), envelope e cliente HTTP contra o stand-in do Gestor.
    /// </summary>
    [Collection("Banco")]
    public class SyncOutboxTests : BancoTeste
    {
        // Criado depois do BancoTeste, sobre a conexão do banco novo.
        private readonly SyncOutboxRepository _repo;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// repository.
        /// </summary>
        public SyncOutboxTests() => _repo = new SyncOutboxRepository();
        /// <summary>
        /// Both values are read from AppInfo on each use, so they follow whatever session is loaded
        /// for the current test.
        /// </summary>
        private static string Terminal => AppInfo.Terminal.Id;
        private static string Empresa => AppInfo.Empresa.Id;

        /// <summary>Grava o evento na transação do chamador, com o número da sequência do terminal.</summary>
        private SyncEventoDto Enfileirar(string aggregateType = SyncAggregateType.Venda)
        {
            // ProximaSequencia and Enqueue share this transaction, so the number taken and the row
            // written commit together. Two calls yield sequences 1 and 2, as the first test
            // asserts.
            using var transacao = Conexao.GetConexaoMov().BeginTransaction();
            var evento = new SyncEventoDto
            {
                EventId = Guid.NewGuid().ToString(), AggregateType = aggregateType, AggregateId = "V1",
                EventType = SyncEventType.VendaFinalizada, Sequencia = _repo.ProximaSequencia(Terminal, transacao),
                Payload = new { ValorTotal = 25.5m }
            };
            _repo.Enqueue(evento, Empresa, Terminal, transacao);
            transacao.Commit();
            return evento;
        }

        /// <summary>
        /// Sends a one-event envelope synchronously and returns its only result; Single throws if
        /// the response holds zero results or more than one.
        /// </summary>
        private static SyncEventoResultadoDto Enviar(SyncOutboxRegistro registro)
            => new SyncV2HttpClient().EnviarEventosAsync(SyncEnvelopeBuilder.Montar(Terminal, Empresa, new[] { registro }),
                CancellationToken.None).GetAwaiter().GetResult().Resultados.Single();

        [Fact]
        public void EventoEnfileiradoEnviadoEConfirmadoComTrilha_ReenvioVoltaDuplicado()
        {
            using var gestor = new GestorTeste();
            Enfileirar();
            var evento = Enfileirar();
            // The same event is enqueued again without a transaction. The batch below still holds
            // only sequences 1 and 2, so the repeated EventId adds no row.
            _repo.Enqueue(evento, Empresa, Terminal);

            // The batch comes back ordered by sequence, so lote[1] is the second event enqueued.
            var lote = _repo.BuscarLoteParaEnvio(10);
            Assert.Equal(new long[] { 1, 2 }, lote.Select(r => r.Sequencia));
            var registro = lote[1];
            // The send is bracketed by MarcarEnviando before it and by MarcarEnviado and then
            // MarcarConfirmado after it.
            _repo.MarcarEnviando(registro.EventId);
            Assert.Equal("Processado", Enviar(registro).Resultado);
            _repo.MarcarEnviado(registro.EventId);
            _repo.MarcarConfirmado(registro.EventId);
            _repo.AppendAudit(registro.EventId, SyncEventCodes.ConfirmacaoRecebida, "Confirmado", 1, httpStatus: 200);

            // The trail holds exactly two entries, so neither the status changes nor the repeated
            // enqueue wrote entries of their own.
            Assert.Equal(new[] { "SYNC001", "SYNC005" }, _repo.ObterTrilhaAuditoria(evento.EventId).Select(a => a.Etapa));
            var resumo = _repo.ObterResumo();
            // One event is still pending (the first one) and one is confirmed. The highest
            // confirmed sequence is 2 because the confirmed row was lote[1].
            Assert.Equal((1, 1, 2L), (resumo.Pendente, resumo.Confirmado, resumo.SequenciaMaxConfirmada));
            // The stored payload uses snake_case keys, so ValorTotal arrives as valor_total.
            Assert.Equal(25.5m, (decimal)gestor.Armazem.Colecao("sync_eventos")[evento.EventId]["payload"]["valor_total"]);

            // Token vencido: o cliente autentica de novo uma vez e reenvia.
            PDVClient.BearerToken = "vencido";
            // The Gestor already holds this EventId, so the resend is answered Duplicado instead
            // of Processado.
            Assert.Equal("Duplicado", Enviar(registro).Resultado);
        }

        [Fact]
        public void RejeitadoTerminalVaiParaDeadLetterRelatadaUmaVezEReprocessadaAMao()
        {
            using var gestor = new GestorTeste();
            // An unknown aggregate type gets the event rejected, with a category that
            // RejeicaoEhTerminal treats as final.
            var evento = Enfileirar("Desconhecido");
            var registro = _repo.BuscarLoteParaEnvio(10).Single();
            _repo.MarcarEnviando(evento.EventId);

            var rejeicao = Enviar(registro);
            Assert.Equal("Rejeitado", rejeicao.Resultado);
            Assert.True(SyncRetryPolicy.RejeicaoEhTerminal(rejeicao.ErrorCategoria));
            // The attempt count written is the stored count plus one, which counts this send.
            _repo.MarcarDeadLetter(evento.EventId, rejeicao.Erro, rejeicao.ErrorCategoria, registro.Attempts + 1);
            Assert.Equal(1, _repo.ContarFiltrado(new SyncOutboxFiltro { Status = "DeadLetter", Termo = "V1" }));

            // Dead letters are reported in one batch and marked only after the call returns. The
            // second listing is then empty, so each dead letter is reported once.
            var mortos = _repo.ListarDeadLettersNaoReportados(10);
            new SyncV2HttpClient().EnviarDeadLettersAsync(new SyncDeadLetterEnvelopeDto
            {
                TerminalId = Terminal, EmpresaId = Empresa,
                DeadLetters = mortos.Select(r => new SyncDeadLetterItemDto
                {
                    EventId = r.EventId, AggregateType = r.AggregateType, EventType = r.EventType, Sequencia = r.Sequencia,
                    Attempts = r.Attempts, LastError = r.LastError, ErrorCategoria = r.ErrorCategoria, Payload = r.Payload
                }).ToList()
            }, CancellationToken.None).GetAwaiter().GetResult();
            _repo.MarcarDeadLettersReportados(mortos.Select(r => r.EventId));

            Assert.Equal("Validacao", gestor.Armazem.Colecao("sync_deadletters")[evento.EventId]["error_categoria"].ToString());
            Assert.Empty(_repo.ListarDeadLettersNaoReportados(10));

            // Manual reprocessing takes the operator login and a reason. It returns the row to
            // Pendente with attempts reset to 0 and appends SYNC101 to the trail.
            Assert.True(_repo.ReprocessarManual(evento.EventId, "caixa", "cadastro corrigido"));
            var devolvido = _repo.BuscarLoteParaEnvio(10).Single();
            Assert.Equal(("Pendente", 0), (devolvido.Status, devolvido.Attempts));
            Assert.Equal("SYNC101", _repo.ObterTrilhaAuditoria(evento.EventId).Last().Etapa);
        }

        [Fact]
        public void FalhaDeTransporteVaiParaErroComBackoffSemGastarTentativa()
        {
            var evento = Enfileirar();
            // Nothing listens on port 1 here, so the send fails at the transport level with
            // HttpRequestException. No GestorTeste is opened in this test.
            AppInfo.DadosConexaoAPI = new ConfiguracaoConexaoLocal { ApiEnderecoServidor = "http://127.0.0.1:1" };
            var registro = _repo.BuscarLoteParaEnvio(10).Single();

            var falha = Assert.ThrowsAny<HttpRequestException>(() => Enviar(registro));
            // A transport failure without a timeout is classed as Comunicacao with ContaTentativa
            // false, which is why Attempts stays 0 as asserted below.
            var classificacao = SyncRetryPolicy.ClassificarFalhaTransporte(ehTimeout: false);
            // The retry time is now plus ProximoBackoff for attempt 1 with a jitter factor of 0.5.
            _repo.MarcarErro(evento.EventId, falha.Message, classificacao.Categoria,
                DateTime.UtcNow + SyncRetryPolicy.ProximoBackoff(registro.Attempts + 1, 0.5), classificacao.ContaTentativa);

            var erro = _repo.ObterPorEventId(evento.EventId);
            Assert.Equal(("Erro", "Comunicacao", 0), (erro.Status, erro.ErrorCategoria, erro.Attempts));
            // The scheduled retry lies in the future, so the batch skips the row.
            Assert.Empty(_repo.BuscarLoteParaEnvio(10));
            // Sanitizing with 0 pulls the one future schedule back, and the row becomes eligible
            // for the next batch.
            Assert.Equal(1, _repo.SanearAgendamentosFuturos(0));
            Assert.Single(_repo.BuscarLoteParaEnvio(10));
        }

        [Fact]
        public void OrfaosVoltamParaPendenteEPurgaRemoveConfirmadosAntigos()
        {
            // Four events, each left in a different state: sending, sent, confirmed and old, and
            // confirmed and recent.
            var enviando = Enfileirar();
            var enviado = Enfileirar();
            var antigo = Enfileirar();
            var recente = Enfileirar();
            _repo.MarcarEnviando(enviando.EventId);
            _repo.MarcarEnviando(enviado.EventId);
            _repo.MarcarEnviado(enviado.EventId);
            _repo.MarcarConfirmado(antigo.EventId);
            _repo.MarcarConfirmado(recente.EventId);
            // created_at is stored as round-trip ISO 8601 text. Moving it 40 days back puts the
            // old event past the 30-day limit used below.
            Conexao.GetConexaoMov().Execute("UPDATE sync_outbox SET created_at = @Data WHERE event_id = @EventId",
                new { Data = DateTime.UtcNow.AddDays(-40).ToString("o"), antigo.EventId });

            // Only the rows stuck in sending or sent return to Pendente, so the batch then holds
            // exactly those two and not the confirmed ones.
            Assert.Equal(2, _repo.RecuperarOrfaos());
            Assert.Equal(2, _repo.BuscarLoteParaEnvio(10).Count);
            // O evento antigo e a sua auditoria, em lotes de uma linha.
            Assert.Equal(2, _repo.PurgarAntigos(30, CancellationToken.None, lote: 1));
            Assert.Null(_repo.ObterPorEventId(antigo.EventId));
            Assert.Empty(_repo.ObterTrilhaAuditoria(antigo.EventId));
            // The recent confirmed event is newer than 30 days, so it survives the purge.
            Assert.NotNull(_repo.ObterPorEventId(recente.EventId));
        }
    }

    /// <summary>
    /// Uses no database, so the class sits outside the Banco collection and does not derive from
    /// BancoTeste.
    /// </summary>
    public class SyncModeTests
    {
        [Theory]
        [InlineData(null, SyncVersaoModo.V1)]
        [InlineData(" V2 ", SyncVersaoModo.V2)]
        [InlineData("Shadow", SyncVersaoModo.Shadow)]
        [InlineData("v3", SyncVersaoModo.V1)]
        public void ResolverIgnoraEspacosEMaiusculasEVoltaParaV1(string valor, SyncVersaoModo modo)
        {
            // Resolver trims the text and ignores case. Null and unknown text such as v3 fall back
            // to V1.
            Assert.Equal(modo, SyncMode.Resolver(valor));
        }
    }
}
