using Newtonsoft.Json;
using PDV.Domain.Core;
using System;
using System.IO;

namespace PDV.Data.Core
{
    /// <summary>
    /// Helper de logging de observabilidade do padrão Sync v2 (Bloco 5.7 / CA12).
    /// Grava eventos estruturados em JSON em <c>logs/sync/{ano-mes}/sync-{data}.log</c>.
    /// </summary>
    /// <remarks>
    /// <para>Formato: um evento JSON por linha (JSON Lines). Cada evento inclui
    /// <c>timestamp</c>, <c>empresa_id</c>, <c>terminal_id</c>, <c>operador_id</c>,
    /// <c>event_type</c>, <c>event_id</c>, <c>correlation_id</c> e <c>etapa</c>.
    /// Isso permite rastreamento fim-a-fim via SQL ou ferramentas OLAP.</para>
    /// <para><b>NÃO substitui</b> Serilog/Sentry — é uma camada dedicada
    /// para eventos de sincronização que precisam ser queryáveis e rastreáveis
    /// pelo <c>correlation_id</c>.</para>
    /// </remarks>
    public static class SyncLog
    {
        /// <summary>
        /// One lock for the whole process serialises appends, so two threads never interleave
        /// halves of a line in the same file.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>Evento informativo de sincronização.</summary>
        public static void Info(string etapa, string mensagem,
            string eventId = null, string eventType = null, string correlationId = null,
            string aggregateId = null, int? latenciaMs = null, int? httpStatus = null)
        {
            // Informational events are the only kind that record latency and HTTP status.
            Escrever("INFO", etapa, mensagem, eventId, eventType, correlationId, aggregateId, latenciaMs, httpStatus);
        }

        /// <summary>Evento de aviso (rejeição transiente, pendente de revisão).</summary>
        public static void Aviso(string etapa, string mensagem,
            string eventId = null, string eventType = null, string correlationId = null,
            string aggregateId = null)
        {
            Escrever("AVISO", etapa, mensagem, eventId, eventType, correlationId, aggregateId, null, null);
        }

        /// <summary>Evento de erro (falha permanente, bug logico, dead letter).</summary>
        public static void Erro(string etapa, string mensagem,
            string eventId = null, string eventType = null, string correlationId = null,
            string aggregateId = null, Exception? ex = null)
        {
            // Only the exception text is stored, as a stacktrace field. A null exception leaves
            // that field null.
            Escrever("ERRO", etapa, mensagem, eventId, eventType, correlationId, aggregateId, null, null, ex?.ToString());
        }

        private static void Escrever(string severidade, string etapa, string mensagem,
            string eventId, string eventType, string correlationId, string aggregateId,
            int? latenciaMs, int? httpStatus, string? stacktrace = null)
        {
            try
            {
                // Field names are written in snake_case by hand, because this anonymous object is
                // serialised without the SyncJson settings. Null fields are therefore still
                // written as null.
                var evento = new
                {
                    timestamp = DateTime.UtcNow.ToString("o"),
                    empresa_id = AppInfo.Empresa?.Id,
                    terminal_id = AppInfo.Terminal?.Id,
                    operador_id = AppInfo.Operador?.Id,
                    event_type = eventType,
                    event_id = eventId,
                    correlation_id = correlationId,
                    aggregate_id = aggregateId,
                    etapa,
                    latencia_ms = latenciaMs,
                    http_status = httpStatus,
                    ambiente = AppInfo.ConfiguracaoTerminal?.AmbienteHomologacao == true ? "homologacao" : "producao",
                    severidade,
                    mensagem,
                    stacktrace
                };

                // The timestamp inside the event is in UTC, but the folder and file names use
                // local time. An event near midnight can therefore land in the file of the other
                // UTC day.
                var diretorio = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    "logs", "sync", $"{DateTime.Now:yyyy-MM}");
                // The folder is created on first use for each month, for example
                // logs/sync/2024-03.
                if (!Directory.Exists(diretorio))
                {
                    Directory.CreateDirectory(diretorio);
                }

                var arquivo = Path.Combine(diretorio, $"sync-{DateTime.Now:yyyy-MM-dd}.log");

                // Serializa como uma única linha (JSON Lines compliant)
                var linha = JsonConvert.SerializeObject(evento) + Environment.NewLine;

                // Building the line and the path stays outside the lock, so only the file write
                // itself is serialised.
                lock (_lock)
                {
                    // AppendAllText opens and closes the file on every event, which keeps no
                    // handle open between calls.
                    File.AppendAllText(arquivo, linha);
                }
            }
            catch
            {
                // Falha de logging nunca pode quebrar o caller — silencia.
            }
        }
    }
}
