/*
 * Records each TEF operation in the tef_operacao table of the movement database and follows it
 * from start to resolution. RegistrarInicio inserts the row as EmAndamento, AtualizarEstado moves
 * it through later states and fills in the return data, and MarcarResolvidas closes whatever is
 * still pending. Every query here treats four states as pending: EmAndamento, Aprovada, Timeout
 * and EstornoPendente. Timestamps are written as local-time text in a fixed-width format, so
 * ordering by data_inicio sorts them chronologically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Vendas;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Persistencia do ciclo de vida de cada operacao TEF.
    /// Tabela <c>tef_operacao</c> no banco de movimento.
    /// </summary>
    public class TefOperacaoRepository
    {
        /// <summary>
        /// Only the start columns are inserted, so nsu, autorizacao, rede, finalizacao, data_fim
        /// and detalhe stay empty until AtualizarEstado fills them.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO tef_operacao (op_id, venda_id, pagamento_id, tipo, valor, estado, data_inicio, operador_id)
            VALUES (@OpId, @VendaId, @PagamentoId, @Tipo, @Valor, @Estado, @DataInicio, @OperadorId)";

        /// <summary>
        /// The column aliases match the TefOperacao property names so Dapper can map each row, and
        /// the pending and NSU queries append their WHERE clauses to this text.
        /// </summary>
        private const string SQL_SELECT = @"
            SELECT op_id AS OpId, venda_id AS VendaId, pagamento_id AS PagamentoId, tipo AS Tipo,
                   valor AS Valor, estado AS Estado, nsu AS Nsu, autorizacao AS Autorizacao,
                   rede AS Rede, finalizacao AS Finalizacao, data_inicio AS DataInicio,
                   data_fim AS DataFim, detalhe AS Detalhe, operador_id AS OperadorId
            FROM tef_operacao";

        // Registra o inicio da operacao com estado EmAndamento.
        public void RegistrarInicio(TefOperacao op)
        {
            // The object passed in is changed in place, so the caller sees the state and start
            // time that were stored.
            op.Estado = "EmAndamento";
            op.DataInicio = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff");
            var conn = Core.Conexao.GetConexaoMov();
            conn.Execute(SQL_INSERT, op);
        }

        // Atualiza estado e dados de retorno. data_fim vira o agora em estados finais.
        public void AtualizarEstado(string opId, string estado, string detalhe = null,
            string nsu = null, string autorizacao = null, string rede = null, string finalizacao = null)
        {
            // COALESCE keeps the stored value when a parameter is null, so a later call cannot
            // clear a field. For example, "Aprovada" with nsu "123" followed by "Confirmada" with
            // no nsu leaves nsu at "123". data_fim is stamped only for the listed final states,
            // and Aprovada or EmAndamento leave it as it was.
            const string SQL_UPDATE = @"
                UPDATE tef_operacao SET
                    estado      = @Estado,
                    detalhe     = COALESCE(@Detalhe, detalhe),
                    nsu         = COALESCE(@Nsu, nsu),
                    autorizacao = COALESCE(@Autorizacao, autorizacao),
                    rede        = COALESCE(@Rede, rede),
                    finalizacao = COALESCE(@Finalizacao, finalizacao),
                    data_fim    = CASE WHEN @Estado IN ('Confirmada','Negada','Falha','Timeout','Estornada','EstornoPendente')
                                       THEN @Agora ELSE data_fim END
                WHERE op_id = @OpId";

            var conn = Core.Conexao.GetConexaoMov();
            // An opId with no row updates nothing and raises no error, because the affected-row
            // count is ignored.
            conn.Execute(SQL_UPDATE, new
            {
                OpId = opId,
                Estado = estado,
                Detalhe = detalhe,
                Nsu = nsu,
                Autorizacao = autorizacao,
                Rede = rede,
                Finalizacao = finalizacao,
                Agora = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff"),
            });
        }

        // Operacoes que pedem atencao de uma venda (rastro para o diagnostico).
        public List<TefOperacao> ObterPendenciasDaVenda(string vendaId)
        {
            // Timeout and EstornoPendente rows get data_fim stamped but still appear here, and
            // they stay pending until MarcarResolvidas closes them. Rows come back in no set
            // order.
            const string SQL_PENDENCIAS = SQL_SELECT + @" WHERE venda_id = @VendaId
                                    AND estado IN ('EmAndamento','Aprovada','Timeout','EstornoPendente')";
            var conn = Core.Conexao.GetConexaoMov();
            return conn.Query<TefOperacao>(SQL_PENDENCIAS, new { VendaId = vendaId }).ToList();
        }

        // Todas as pendencias, de qualquer venda, pela ordem de inicio.
        public List<TefOperacao> ObterPendencias()
        {
            const string SQL_PENDENCIAS_GERAL = SQL_SELECT + @" WHERE estado IN ('EmAndamento','Aprovada','Timeout','EstornoPendente')
                                  ORDER BY data_inicio";
            var conn = Core.Conexao.GetConexaoMov();
            return conn.Query<TefOperacao>(SQL_PENDENCIAS_GERAL).ToList();
        }

        // Encerra as pendencias resolvidas (venda foi gravada ou cancelada).
        public void MarcarResolvidas(IEnumerable<string> opIds, string detalhe)
        {
            // The estado guard leaves rows already in a final state, such as Confirmada or Negada,
            // untouched. detalhe is overwritten rather than merged.
            const string SQL_RESOLVE = @"
                UPDATE tef_operacao SET estado = 'Resolvida',
                       detalhe = @Detalhe,
                       data_fim = @Agora
                WHERE op_id = @OpId
                  AND estado IN ('EmAndamento','Aprovada','Timeout','EstornoPendente')";
            var conn = Core.Conexao.GetConexaoMov();
            // Each id gets its own UPDATE and its own timestamp, and an id that is not pending
            // simply matches no row.
            foreach (var id in opIds)
                conn.Execute(SQL_RESOLVE, new { OpId = id, Detalhe = detalhe, Agora = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff") });
        }

        // Ultima operacao do tipo informado com esse NSU.
        public TefOperacao ObterPorNsu(string nsu, string tipo = "Pagamento")
        {
            // A blank NSU returns null without touching the database.
            if (string.IsNullOrWhiteSpace(nsu))
                return null;
            // Rows are sorted newest start first, so FirstOrDefault yields the latest operation,
            // or null when none matches.
            const string SQL_NSU = SQL_SELECT + @" WHERE nsu = @Nsu AND tipo = @Tipo ORDER BY data_inicio DESC";
            var conn = Core.Conexao.GetConexaoMov();
            return conn.Query<TefOperacao>(SQL_NSU, new { Nsu = nsu, Tipo = tipo }).FirstOrDefault();
        }
    }
}
