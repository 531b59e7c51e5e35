/*
 * Keeps sale sync events in a local outbox table and an append-only audit table, using SQL written
 * for SQLite (INSERT OR IGNORE, rowid, LIMIT/OFFSET). A writer reserves a per-terminal number with
 * ProximaSequencia and stores the event with Enqueue, both in the caller's transaction. The
 * sending side resets interrupted rows, clears far-future schedules, pulls due batches in sequence
 * order and records each outcome with the Marcar methods, which move the status between Pendente,
 * Enviando, Enviado, Confirmado, Erro and DeadLetter. Management reads share the MontarWhere
 * filter builder, and PurgarAntigos removes old confirmed rows with their audit. Times written
 * from DateTime.UtcNow are round-trip "o" strings that are compared as text.
 */
using Dapper;
using Newtonsoft.Json;
using PDV.Data.Core;
using PDV.Domain.Sync;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Persistência da outbox de eventos de venda. O envio dos eventos é feito por um worker separado.
    /// </summary>
    public class SyncOutboxRepository
    {
        /// <summary>
        /// Every method runs on this one connection. Callers that pass an IDbTransaction must pass
        /// one that belongs to this same connection.
        /// </summary>
        private readonly IDbConnection _conexao;

        /// <summary>
        /// Aliases map the snake_case columns to the SyncOutboxRegistro property names for Dapper.
        /// Only BuscarPaginado uses this constant, and the other SELECTs repeat the list inline, so
        /// a new column must be added in each place.
        /// </summary>
        private const string COLUNAS_SELECT = @"
            event_id AS EventId, aggregate_type AS AggregateType, aggregate_id AS AggregateId,
            event_type AS EventType, payload AS Payload, payload_version AS PayloadVersion,
            status AS Status, attempts AS Attempts, max_attempts AS MaxAttempts,
            next_attempt_at AS NextAttemptAt, last_error AS LastError, error_categoria AS ErrorCategoria,
            correlation_id AS CorrelationId, sequencia AS Sequencia, checksum AS Checksum,
            empresa_id AS EmpresaId, terminal_id AS TerminalId, operador_id AS OperadorId,
            caixa_id AS CaixaId, created_at AS CreatedAt";

        public SyncOutboxRepository(IDbConnection conexao)
        {
            _conexao = conexao;
        }

        /// <summary>
        /// The parameterless constructor takes its connection from Conexao.GetConexaoMov.
        /// </summary>
        public SyncOutboxRepository() : this(Conexao.GetConexaoMov())
        {
        }

        // -------------------------------------------------------------------
        // Sequenciador monotônico por terminal
        // -------------------------------------------------------------------

        /// <summary>
        /// Reserva o próximo número da sequência do terminal. Deve ser chamado dentro
        /// da mesma transação da gravação do evento para evitar duplicidades em falha parcial.
        /// </summary>
        public long ProximaSequencia(string terminalId, IDbTransaction transacao = null)
        {
            // Reads the highest sequencia stored for this terminal and adds 1. A terminal with no
            // rows gets 0 + 1 = 1, and a terminal whose maximum is 41 gets 42. Nothing is reserved
            // in the table until a row with this number is inserted.
            return _conexao.ExecuteScalar<long>(
                "SELECT COALESCE(MAX(sequencia), 0) + 1 FROM sync_outbox WHERE terminal_id = @TerminalId",
                new { TerminalId = terminalId },
                transacao);
        }

        /// <summary>
        /// Persiste o evento na outbox como <c>Pendente</c>. Se o <c>eventId</c> já existir, o insert é
        /// ignorado. Quando a linha é inserida, grava também a auditoria inicial na mesma transação.
        /// <para>
        /// <paramref name="mensagemInicial"/>: quando informada, é truncada e gravada em
        /// <c>last_error</c> e na mensagem da auditoria inicial.
        /// </para>
        /// </summary>
        public void Enqueue(SyncEventoDto evento, string empresaId, string terminalId,
            IDbTransaction transacao = null, string mensagemInicial = null)
        {
            // A null payload is stored as the literal "{}" rather than NULL. Any other payload is
            // serialized with the snake_case settings from SyncJson.
            string payload = evento.Payload == null
                ? "{}"
                : JsonConvert.SerializeObject(evento.Payload, SyncJson.SnakeCase);
            // A blank or whitespace-only message becomes null, so last_error stays NULL. Longer
            // messages keep only their first 2000 characters.
            string previewMensagem = string.IsNullOrWhiteSpace(mensagemInicial) ? null : Truncar(mensagemInicial, 2000);
            // The terminal configuration supplies the retry ceiling. A missing configuration gives
            // 12, and so does a value of zero or less, so max_attempts is never below 1.
            int maxAttempts = AppInfo.ConfiguracaoTerminal?.SyncMaxAttempts ?? 12;
            if (maxAttempts < 1) maxAttempts = 12;

            // New rows always start as Pendente, with zero attempts, no schedule (ready at once)
            // and no error category.
            string sql = @"
                INSERT OR IGNORE INTO sync_outbox
                    (event_id, aggregate_type, aggregate_id, event_type, payload, payload_version,
                     status, attempts, max_attempts, next_attempt_at, last_error, error_categoria,
                     correlation_id, sequencia, checksum, empresa_id, terminal_id, operador_id, caixa_id, created_at)
                VALUES
                    (@EventId, @AggregateType, @AggregateId, @EventType, @Payload, @PayloadVersion,
                     'Pendente', 0, @MaxAttempts, NULL, @LastErrorInicial, NULL,
                     @CorrelationId, @Sequencia, @Checksum, @EmpresaId, @TerminalId, @OperadorId, @CaixaId, @CreatedAt)";

            // Execute returns the number of rows written. With INSERT OR IGNORE this is 0 when the
            // insert is skipped, for example for a repeated event.
            int inseridas = _conexao.Execute(sql, new
            {
                evento.EventId,
                evento.AggregateType,
                evento.AggregateId,
                evento.EventType,
                Payload = payload,
                evento.PayloadVersion,
                MaxAttempts = maxAttempts,
                LastErrorInicial = previewMensagem,
                evento.CorrelationId,
                evento.Sequencia,
                evento.Checksum,
                EmpresaId = empresaId,
                TerminalId = terminalId,
                evento.OperadorId,
                evento.CaixaId,
                CreatedAt = DateTime.UtcNow.ToString("o")
            }, transacao);

            // The audit entry is written only for a row that was actually inserted, so enqueuing
            // the same event again adds no second SYNC001 entry. The audit row uses the same
            // transaction, so a rollback removes it along with the event.
            if (inseridas > 0)
            {
                AppendAudit(
                    evento.EventId,
                    "SYNC001",
                    "Pendente",
                    0,
                    previewMensagem ?? ("Evento " + evento.EventType + " criado"),
                    transacao: transacao);
            }
        }

        // -------------------------------------------------------------------
        // Consultas usadas pelo worker
        // -------------------------------------------------------------------

        /// <summary>
        /// Recupera eventos que ficaram em <c>Enviando</c> ou <c>Enviado</c> por interrupção — relançados como
        /// <c>Pendente</c>. Retorna a quantidade reprocessada.
        /// </summary>
        public int RecuperarOrfaos()
        {
            // attempts and last_error are left as they were. Only the status and the schedule
            // change, so the rows become eligible in the next BuscarLoteParaEnvio.
            return _conexao.Execute(
                "UPDATE sync_outbox SET status = 'Pendente', next_attempt_at = NULL WHERE status IN ('Enviando', 'Enviado')");
        }

        /// <summary>
        /// Limpa o agendamento de eventos <c>Pendente</c>/<c>Erro</c> cuja próxima tentativa está mais de
        /// <paramref name="maxMinutosFuturo"/> minutos no futuro (por exemplo, após um salto de relógio
        /// do sistema para trás). Retorna a quantidade ajustada.
        /// </summary>
        public int SanearAgendamentosFuturos(int maxMinutosFuturo = 60)
        {
            // Example: at 10:00 UTC with the default of 60, the limit is 11:00. A row scheduled
            // for 13:00 loses its schedule and becomes due at once, while a row at 10:45 keeps its
            // schedule.
            string limite = DateTime.UtcNow.AddMinutes(maxMinutosFuturo).ToString("o");
            return _conexao.Execute(
                @"UPDATE sync_outbox SET next_attempt_at = NULL
                  WHERE status IN ('Pendente', 'Erro')
                    AND next_attempt_at IS NOT NULL
                    AND next_attempt_at > @Limite", new { Limite = limite });
        }

        /// <summary>Eventos aptos para envio: <c>Pendente</c> ou <c>Erro</c> com janela de retentativa vencida.</summary>
        public List<SyncOutboxRegistro> BuscarLoteParaEnvio(int limite)
        {
            // A NULL next_attempt_at means the row is due now. ORDER BY sequencia returns the
            // lowest numbers first, so a batch keeps the order of creation within each terminal.
            const string sql = @"
                SELECT event_id AS EventId, aggregate_type AS AggregateType, aggregate_id AS AggregateId,
                       event_type AS EventType, payload AS Payload, payload_version AS PayloadVersion,
                       status AS Status, attempts AS Attempts, max_attempts AS MaxAttempts,
                       next_attempt_at AS NextAttemptAt, last_error AS LastError, error_categoria AS ErrorCategoria,
                       correlation_id AS CorrelationId, sequencia AS Sequencia, checksum AS Checksum,
                       empresa_id AS EmpresaId, terminal_id AS TerminalId, operador_id AS OperadorId,
                       caixa_id AS CaixaId, created_at AS CreatedAt
                FROM sync_outbox
                WHERE status IN ('Pendente', 'Erro')
                  AND (next_attempt_at IS NULL OR next_attempt_at <= @Agora)
                ORDER BY sequencia
                LIMIT @Limite";

            // The current time is captured once per call. Every row in the batch is judged against
            // the same instant.
            return _conexao.Query<SyncOutboxRegistro>(sql, new { Agora = DateTime.UtcNow.ToString("o"), Limite = limite }).ToList();
        }

        /// <summary>Itens em <c>DeadLetter</c> que ainda não foram reportados.</summary>
        public List<SyncOutboxRegistro> ListarDeadLettersNaoReportados(int limite)
        {
            // deadletter_reportado separates dead letters that were already handed over from new
            // ones. MarcarDeadLettersReportados sets the flag, and ReprocessarManual and
            // ReprocessarLote clear it.
            const string sql = @"
                SELECT event_id AS EventId, aggregate_type AS AggregateType, aggregate_id AS AggregateId,
                       event_type AS EventType, payload AS Payload, payload_version AS PayloadVersion,
                       status AS Status, attempts AS Attempts, max_attempts AS MaxAttempts,
                       next_attempt_at AS NextAttemptAt, last_error AS LastError, error_categoria AS ErrorCategoria,
                       correlation_id AS CorrelationId, sequencia AS Sequencia, checksum AS Checksum,
                       empresa_id AS EmpresaId, terminal_id AS TerminalId, operador_id AS OperadorId,
                       caixa_id AS CaixaId, created_at AS CreatedAt
                FROM sync_outbox
                WHERE status = 'DeadLetter' AND deadletter_reportado = 0
                ORDER BY sequencia
                LIMIT @Limite";

            return _conexao.Query<SyncOutboxRegistro>(sql, new { Limite = limite }).ToList();
        }

        public void MarcarDeadLettersReportados(IEnumerable<string> eventIds)
        {
            // Null, empty and blank ids are dropped. A null list or a list with nothing left
            // returns before any SQL runs.
            var ids = eventIds?.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            if (ids == null || ids.Count == 0) return;

            // Dapper expands @Ids into one parameter per element of the list, so the IN clause
            // matches each given event_id.
            _conexao.Execute("UPDATE sync_outbox SET deadletter_reportado = 1 WHERE event_id IN @Ids", new { Ids = ids });
        }

        // -------------------------------------------------------------------
        // Transições de estado
        // -------------------------------------------------------------------

        public void MarcarEnviando(string eventId)
        {
            // The status guard means a row already in Enviando, Enviado, Confirmado or DeadLetter
            // is left as it is. The call gives no feedback when nothing changed.
            _conexao.Execute(
                "UPDATE sync_outbox SET status = 'Enviando' WHERE event_id = @EventId AND status IN ('Pendente','Erro')",
                new { EventId = eventId });
        }

        public void MarcarEnviado(string eventId)
        {
            // This update has no status condition, so it applies to whatever status the row holds.
            // sent_at is written on each call.
            _conexao.Execute(
                "UPDATE sync_outbox SET status = 'Enviado', sent_at = @Agora WHERE event_id = @EventId",
                new { EventId = eventId, Agora = DateTime.UtcNow.ToString("o") });
        }

        public void MarcarConfirmado(string eventId)
        {
            // Like MarcarEnviado, this has no status guard. confirmed_at is set to the current UTC
            // time.
            _conexao.Execute(
                "UPDATE sync_outbox SET status = 'Confirmado', confirmed_at = @Agora WHERE event_id = @EventId",
                new { EventId = eventId, Agora = DateTime.UtcNow.ToString("o") });
        }

        /// <summary>Falha transitória: guarda o erro, incrementa tentativa e agenda a próxima janela de retentativa.</summary>
        public void MarcarErro(string eventId, string lastError, string errorCategoria, DateTime proximaTentativaUtc, bool incrementarTentativa = true)
        {
            // The interpolated text is one of two constant fragments. Passing false records the
            // error and the new schedule while leaving the attempt count unchanged.
            string campoTentativas = incrementarTentativa ? "attempts = attempts + 1, " : string.Empty;
            _conexao.Execute($@"
                UPDATE sync_outbox
                SET status = 'Erro', last_error = @LastError, error_categoria = @ErrorCategoria,
                    {campoTentativas}next_attempt_at = @NextAttemptAt
                WHERE event_id = @EventId",
                new
                {
                    EventId = eventId,
                    LastError = Truncar(lastError, 2000),
                    ErrorCategoria = errorCategoria,
                    NextAttemptAt = proximaTentativaUtc.ToString("o")
                });
        }

        /// <summary>Esgota tentativas / erro definitivo: move para a fila segregada de reconciliação.</summary>
        public void MarcarDeadLetter(string eventId, string lastError, string errorCategoria, int? attempts = null)
        {
            // A null attempts argument makes COALESCE keep the stored count. next_attempt_at is
            // not cleared, which has no effect on sending because the batch query only picks
            // Pendente and Erro.
            _conexao.Execute(@"
                UPDATE sync_outbox
                SET status = 'DeadLetter', last_error = @LastError, error_categoria = @ErrorCategoria,
                    attempts = COALESCE(@Attempts, attempts)
                WHERE event_id = @EventId",
                new
                {
                    EventId = eventId,
                    LastError = Truncar(lastError, 2000),
                    ErrorCategoria = errorCategoria,
                    Attempts = attempts
                });
        }

        // -------------------------------------------------------------------
        // Auditoria append-only
        // -------------------------------------------------------------------

        public void AppendAudit(string eventId, string etapa, string status = null, int? attempt = null,
            string mensagem = null, int? httpStatus = null, int? latenciaMs = null, string usuario = null, IDbTransaction transacao = null)
        {
            // Every call inserts a new row, with no checks on existing rows. Passing a transaction
            // ties the row to the caller's unit of work, as Enqueue does.
            _conexao.Execute(@"
                INSERT INTO sync_outbox_audit
                    (event_id, etapa, timestamp, status, attempt, mensagem, http_status, latencia_ms, usuario)
                VALUES
                    (@EventId, @Etapa, @Timestamp, @Status, @Attempt, @Mensagem, @HttpStatus, @LatenciaMs, @Usuario)",
                new
                {
                    EventId = eventId,
                    Etapa = etapa,
                    Timestamp = DateTime.UtcNow.ToString("o"),
                    Status = status,
                    Attempt = attempt,
                    Mensagem = Truncar(mensagem, 2000),
                    HttpStatus = httpStatus,
                    LatenciaMs = latenciaMs,
                    Usuario = usuario
                }, transacao);
        }

        // -------------------------------------------------------------------
        // Consultas paginadas para o lado de gestão (filtros + paginação)
        // -------------------------------------------------------------------

        private static string MontarWhere(SyncOutboxFiltro filtro, DynamicParameters parametros)
        {
            // Each filter field that is not blank adds one equality condition and registers its
            // parameter in the caller's DynamicParameters. The SQL text and the values therefore
            // always stay paired.
            var condicoes = new List<string>();

            // A null filter adds no conditions, so callers see every row.
            if (filtro != null)
            {
                if (!string.IsNullOrWhiteSpace(filtro.Status))
                {
                    condicoes.Add("status = @Status");
                    parametros.Add("@Status", filtro.Status);
                }

                if (!string.IsNullOrWhiteSpace(filtro.EventId))
                {
                    condicoes.Add("event_id = @EventId");
                    parametros.Add("@EventId", filtro.EventId);
                }

                if (!string.IsNullOrWhiteSpace(filtro.CorrelationId))
                {
                    condicoes.Add("correlation_id = @CorrelationId");
                    parametros.Add("@CorrelationId", filtro.CorrelationId);
                }

                if (!string.IsNullOrWhiteSpace(filtro.AggregateType))
                {
                    condicoes.Add("aggregate_type = @AggregateType");
                    parametros.Add("@AggregateType", filtro.AggregateType);
                }

                if (!string.IsNullOrWhiteSpace(filtro.TerminalId))
                {
                    condicoes.Add("terminal_id = @TerminalId");
                    parametros.Add("@TerminalId", filtro.TerminalId);
                }

                if (!string.IsNullOrWhiteSpace(filtro.OperadorId))
                {
                    condicoes.Add("operador_id = @OperadorId");
                    parametros.Add("@OperadorId", filtro.OperadorId);
                }

                if (!string.IsNullOrWhiteSpace(filtro.CaixaId))
                {
                    condicoes.Add("caixa_id = @CaixaId");
                    parametros.Add("@CaixaId", filtro.CaixaId);
                }

                if (!string.IsNullOrWhiteSpace(filtro.Termo))
                {
                    // One term is searched across three columns. Example: Termo "abc" is bound as
                    // "%abc%" and matches any event, aggregate or correlation id that contains
                    // "abc".
                    condicoes.Add("(event_id LIKE @Termo OR aggregate_id LIKE @Termo OR correlation_id LIKE @Termo)");
                    parametros.Add("@Termo", "%" + filtro.Termo + "%");
                }

                if (!string.IsNullOrWhiteSpace(filtro.DataInicio))
                {
                    // Date bounds are compared as text against created_at. They order correctly
                    // only when given in the same UTC round-trip layout, and DataFim "2024-05-01"
                    // excludes any time later that day because the longer string sorts after it.
                    condicoes.Add("created_at >= @DataInicio");
                    parametros.Add("@DataInicio", filtro.DataInicio);
                }

                if (!string.IsNullOrWhiteSpace(filtro.DataFim))
                {
                    condicoes.Add("created_at <= @DataFim");
                    parametros.Add("@DataFim", filtro.DataFim);
                }
            }

            // No conditions give an empty string, so callers can append the result directly after
            // "FROM sync_outbox".
            if (condicoes.Count == 0) return string.Empty;
            // Example: Status "Erro" plus TerminalId "T1" gives " WHERE status = @Status AND
            // terminal_id = @TerminalId".
            return " WHERE " + string.Join(" AND ", condicoes);
        }

        public List<SyncOutboxRegistro> BuscarPaginado(SyncOutboxFiltro filtro, int limite, int offset)
        {
            var parametros = new DynamicParameters();
            string where = MontarWhere(filtro, parametros);
            // The paging values are added after MontarWhere so they share the same parameter bag
            // as the filter values.
            parametros.Add("@Limite", limite);
            parametros.Add("@Offset", offset);

            var sb = new System.Text.StringBuilder();
            sb.Append("SELECT ").Append(COLUNAS_SELECT);
            sb.Append(" FROM sync_outbox");
            sb.Append(where);
            // Newest sequence first. Example: limite 50 and offset 100 return the third page of 50
            // rows in that order.
            sb.Append(" ORDER BY sequencia DESC LIMIT @Limite OFFSET @Offset");

            return _conexao.Query<SyncOutboxRegistro>(sb.ToString(), parametros).ToList();
        }

        public int ContarFiltrado(SyncOutboxFiltro filtro)
        {
            var parametros = new DynamicParameters();
            string where = MontarWhere(filtro, parametros);
            // Uses the same WHERE as BuscarPaginado, so the count matches the rows that paging can
            // reach.
            string sql = "SELECT COUNT(*) FROM sync_outbox" + where;
            return _conexao.ExecuteScalar<int>(sql, parametros);
        }

        /// <summary>Indicadores agregados da fila de sincronização.</summary>
        public SyncOutboxResumo ObterResumo()
        {
            // One scan counts the rows in each status. On an empty table SUM gives NULL, the
            // COALESCE makes SequenciaMaxConfirmada 0, and EventoMaisAntigoPendente stays NULL
            // when no row is Pendente.
            const string sql = @"
                SELECT
                    SUM(CASE WHEN status = 'Pendente'   THEN 1 ELSE 0 END) AS Pendente,
                    SUM(CASE WHEN status = 'Enviando'   THEN 1 ELSE 0 END) AS Enviando,
                    SUM(CASE WHEN status = 'Enviado'    THEN 1 ELSE 0 END) AS Enviado,
                    SUM(CASE WHEN status = 'Confirmado' THEN 1 ELSE 0 END) AS Confirmado,
                    SUM(CASE WHEN status = 'Erro'       THEN 1 ELSE 0 END) AS Erro,
                    SUM(CASE WHEN status = 'DeadLetter' THEN 1 ELSE 0 END) AS DeadLetter,
                    COALESCE(MAX(CASE WHEN status = 'Confirmado' THEN sequencia END), 0) AS SequenciaMaxConfirmada,
                    MIN(CASE WHEN status = 'Pendente' THEN created_at END) AS EventoMaisAntigoPendente
                FROM sync_outbox";

            // The counts cover every row in the table whatever its terminal_id. TerminalId is
            // filled from AppInfo afterwards, and it is null when no terminal is loaded.
            var resumo = _conexao.QueryFirstOrDefault<SyncOutboxResumo>(sql) ?? new SyncOutboxResumo();
            resumo.TerminalId = AppInfo.Terminal?.Id;
            return resumo;
        }

        public SyncOutboxRegistro ObterPorEventId(string eventId)
        {
            const string sql = @"
                SELECT event_id AS EventId, aggregate_type AS AggregateType, aggregate_id AS AggregateId,
                       event_type AS EventType, payload AS Payload, payload_version AS PayloadVersion,
                       status AS Status, attempts AS Attempts, max_attempts AS MaxAttempts,
                       next_attempt_at AS NextAttemptAt, last_error AS LastError, error_categoria AS ErrorCategoria,
                       correlation_id AS CorrelationId, sequencia AS Sequencia, checksum AS Checksum,
                       empresa_id AS EmpresaId, terminal_id AS TerminalId, operador_id AS OperadorId,
                       caixa_id AS CaixaId, created_at AS CreatedAt
                FROM sync_outbox
                WHERE event_id = @EventId";

            // Returns null when no row has this event_id.
            return _conexao.QueryFirstOrDefault<SyncOutboxRegistro>(sql, new { EventId = eventId });
        }

        public List<SyncOutboxAuditoria> ObterTrilhaAuditoria(string eventId)
        {
            const string sql = @"
                SELECT id AS Id, event_id AS EventId, etapa AS Etapa, timestamp AS Timestamp,
                       status AS Status, attempt AS Attempt, mensagem AS Mensagem,
                       http_status AS HttpStatus, latencia_ms AS LatenciaMs, usuario AS Usuario
                FROM sync_outbox_audit
                WHERE event_id = @EventId
                ORDER BY id";

            // Sorting by id returns the entries in the order they were inserted, which gives the
            // event's history from creation onwards.
            return _conexao.Query<SyncOutboxAuditoria>(sql, new { EventId = eventId }).ToList();
        }

        /// <summary>Reprocesso manual individual: aceita status elegíveis, devolve para Pendente e zera o agendamento.</summary>
        public bool ReprocessarManual(string eventId, string usuario, string motivo)
        {
            // Pendente and Confirmado rows are not eligible and are left untouched. Eligible rows
            // get a full new retry budget and become due at once.
            const string sql = @"
                UPDATE sync_outbox
                SET status = 'Pendente', next_attempt_at = NULL, deadletter_reportado = 0, attempts = 0
                WHERE event_id = @EventId
                  AND status IN ('Erro', 'DeadLetter', 'Enviando', 'Enviado')";

            int alterados = _conexao.Execute(sql, new { EventId = eventId });
            // The audit entry is written only when a row really changed. false means the event is
            // missing or in a status that cannot be reprocessed.
            if (alterados > 0)
            {
                AppendAudit(eventId, "SYNC101", "Pendente",
                    mensagem: "Reprocesso manual: " + motivo, usuario: usuario);
                return true;
            }

            return false;
        }

        /// <summary>Reprocesso em lote a partir dos filtros da listagem, atingindo apenas itens de erro/dead-letter.</summary>
        public int ReprocessarLote(SyncOutboxFiltro filtro, string usuario, string motivo)
        {
            var parametros = new DynamicParameters();
            string where = MontarWhere(filtro, parametros);
            // The status restriction is always added to the user's filter. A filter with Status
            // "Pendente" therefore matches nothing, because the status cannot be both Pendente and
            // Erro or DeadLetter.
            string filtroErro = string.IsNullOrEmpty(where)
                ? " WHERE status IN ('Erro', 'DeadLetter')"
                : where + " AND status IN ('Erro', 'DeadLetter')";

            parametros.Add("@Etapa", "SYNC101");
            parametros.Add("@Ts", DateTime.UtcNow.ToString("o"));
            parametros.Add("@Msg", "Reprocesso em lote: " + motivo);
            parametros.Add("@Usuario", usuario);

            // The audit insert must run before the update. Afterwards the rows would be Pendente
            // and fail filtroErro. Running it first also records each row's attempts from before
            // the reset.
            _conexao.Execute(@"
                INSERT INTO sync_outbox_audit (event_id, etapa, timestamp, status, attempt, mensagem, usuario)
                SELECT event_id, @Etapa, @Ts, 'Pendente', attempts, @Msg, @Usuario
                FROM sync_outbox" + filtroErro, parametros);

            // Both statements use the same WHERE and parameters. The returned value is the number
            // of events moved back to Pendente.
            return _conexao.Execute(@"
                UPDATE sync_outbox SET status = 'Pendente', next_attempt_at = NULL, deadletter_reportado = 0, attempts = 0"
                + filtroErro, parametros);
        }

        /// <summary>
        /// Retenção/limpeza em lotes. Remove eventos <c>Confirmado</c> criados há mais de
        /// <paramref name="diasConfirmado"/> dias e a auditoria órfã associada, em blocos curtos
        /// para não causar lock prolongado.
        /// </summary>
        public long PurgarAntigos(int diasConfirmado, CancellationToken ct, int lote = 2000)
        {
            // Zero or negative retention deletes nothing and returns 0.
            if (diasConfirmado <= 0) return 0;

            long removidos = 0;
            // The cutoff is a UTC round-trip string that is compared as text with created_at.
            string limiteCorte = DateTime.UtcNow.AddDays(-diasConfirmado).ToString("o");

            int removidosLote;
            do
            {
                if (ct.IsCancellationRequested) return removidos;

                // Deleting by rowid through a subquery limits each statement to at most lote rows,
                // so each DELETE holds its lock only briefly.
                removidosLote = _conexao.Execute(@"DELETE FROM sync_outbox WHERE rowid IN (
                        SELECT rowid FROM sync_outbox
                        WHERE status = 'Confirmado' AND created_at < @Corte
                        LIMIT @Lote)",
                    new { Corte = limiteCorte, Lote = lote });

                removidos += removidosLote;
            } while (removidosLote >= lote);

            int removidosAudit;
            do
            {
                // Cancellation returns the count deleted so far. Rows already removed stay
                // removed, and a later call continues with the rest.
                if (ct.IsCancellationRequested) return removidos;

                // Removes audit rows whose event no longer exists in sync_outbox. This covers the
                // events purged above as well as any audit left earlier without its event.
                removidosAudit = _conexao.Execute(@"DELETE FROM sync_outbox_audit WHERE rowid IN (
                        SELECT a.rowid FROM sync_outbox_audit a
                        WHERE NOT EXISTS (SELECT 1 FROM sync_outbox o WHERE o.event_id = a.event_id)
                        LIMIT @Lote)",
                    new { Lote = lote });

                removidos += removidosAudit;
            } while (removidosAudit >= lote);

            // The total adds outbox rows and audit rows together, so it is larger than the number
            // of events removed.
            return removidos;
        }

        private static string Truncar(string valor, int max)
        {
            // Null and empty values come back as they were. Strings longer than max keep only
            // their first max characters, for example 2500 characters become the first 2000.
            if (string.IsNullOrEmpty(valor) || valor.Length <= max) return valor;
            return valor.Substring(0, max);
        }
    }
}
