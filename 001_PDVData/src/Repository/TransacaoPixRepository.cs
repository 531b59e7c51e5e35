/*
 * Stores PIX charges in the transacao_pix table of the movement database and moves them between
 * states. Create inserts the charge. The three status-changing methods each run a single UPDATE
 * guarded by status = Pendente, so only one of them can succeed for a given charge and any later
 * call returns false. Statuses are stored as the integer value of StatusCobrancaPixPDV.
 * VincularVenda is the one update that ignores status.
 */
using System;
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Core;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro.Pix;

namespace PDV.Data.Repository
{
    /// <summary>
    /// CRUD da tabela transacao_pix (Mov.bd) — cobrança PIX.
    /// </summary>
    public class TransacaoPixRepository
    {
        /// <summary>
        /// The aliases match the TransacaoPix property names so Dapper can map each column, and
        /// GetById appends its WHERE clause to this text.
        /// </summary>
        private const string SQL_SELECT = @"
            SELECT id AS Id,
                   empresa_id AS EmpresaId,
                   venda_id AS VendaId,
                   titulo_id AS TituloId,
                   conta_corrente_id AS ContaCorrenteId,
                   tx_id AS TxId,
                   status AS Status,
                   qrcode_payload AS QrCodePayload,
                   location AS Location,
                   valor AS Valor,
                   chave_pix AS ChavePix,
                   data_criacao AS DataCriacao,
                   data_expiracao AS DataExpiracao,
                   data_pagamento AS DataPagamento,
                   end_to_end_id AS EndToEndId,
                   pagador_nome AS PagadorNome,
                   pagador_documento AS PagadorDocumento,
                   gateway_resposta AS GatewayResposta,
                   confirmada_manual AS ConfirmadaManual,
                   motivo_confirmacao_manual AS MotivoConfirmacaoManual,
                   motivo_cancelamento AS MotivoCancelamento,
                   funcionario_id AS FuncionarioId
            FROM transacao_pix";

        /// <summary>
        /// Every column is written from the object as it stands, so the insert stores whatever each
        /// property holds at the time of the call.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO transacao_pix
                (id, empresa_id, venda_id, titulo_id, conta_corrente_id, tx_id, status,
                 qrcode_payload, location, valor, chave_pix, data_criacao, data_expiracao,
                 data_pagamento, end_to_end_id, pagador_nome, pagador_documento, gateway_resposta,
                 confirmada_manual, motivo_confirmacao_manual, motivo_cancelamento, funcionario_id)
            VALUES
                (@Id, @EmpresaId, @VendaId, @TituloId, @ContaCorrenteId, @TxId, @Status,
                 @QrCodePayload, @Location, @Valor, @ChavePix, @DataCriacao, @DataExpiracao,
                 @DataPagamento, @EndToEndId, @PagadorNome, @PagadorDocumento, @GatewayResposta,
                 @ConfirmadaManual, @MotivoConfirmacaoManual, @MotivoCancelamento, @FuncionarioId)";

        public void Create(TransacaoPix t)
        {
            // Id is read and set through ModeloPDV. A null or empty Id gets a new GUID string, and
            // the object keeps it so the caller can use it afterwards.
            if (string.IsNullOrEmpty(((ModeloPDV)t).Id))
                ((ModeloPDV)t).Id = Guid.NewGuid().ToString();

            var conn = Core.Conexao.GetConexaoMov();
            // If no row was inserted, the method throws an ApplicationException instead of
            // returning silently.
            if (conn.Execute(SQL_INSERT, t) == 0)
                throw new ApplicationException("Erro ao salvar a transação PIX.");
        }

        public TransacaoPix GetById(string id)
        {
            // A null or empty id returns null without running a query, and an id with no row also
            // yields null through FirstOrDefault.
            if (string.IsNullOrEmpty(id))
                return null;

            var conn = Core.Conexao.GetConexaoMov();
            return conn.Query<TransacaoPix>(SQL_SELECT + " WHERE id = @Id", new { Id = id }).FirstOrDefault();
        }

        /// <summary>
        /// Transição atômica pendente→pago. Retorna false se a cobrança já não estava
        /// pendente (outra transação concorrente ganhou) — chamador trata como no-op.
        /// </summary>
        public bool ConfirmarPago(string id, DateTime dataPagamento, string endToEndId,
            string pagadorNome, string pagadorDocumento, string gatewayResposta)
        {
            // The status = @StatusPendente condition puts the check and the change in one
            // statement. If two callers confirm the same charge, the first changes the row and the
            // second matches nothing. confirmada_manual is not touched.
            string sql = @"
                UPDATE transacao_pix SET
                    status = @StatusPago,
                    data_pagamento = @DataPagamento,
                    end_to_end_id = @EndToEndId,
                    pagador_nome = @PagadorNome,
                    pagador_documento = @PagadorDocumento,
                    gateway_resposta = @GatewayResposta
                WHERE id = @Id AND status = @StatusPendente";

            var conn = Core.Conexao.GetConexaoMov();
            int linhas = conn.Execute(sql, new
            {
                Id = id,
                StatusPago = (int)StatusCobrancaPixPDV.Pago,
                StatusPendente = (int)StatusCobrancaPixPDV.Pendente,
                DataPagamento = dataPagamento,
                EndToEndId = endToEndId,
                PagadorNome = pagadorNome,
                PagadorDocumento = pagadorDocumento,
                GatewayResposta = gatewayResposta
            });
            // False covers both an unknown id and a charge that has already left Pendente.
            return linhas > 0;
        }

        /// <summary>Confirmação manual do Pago: marcador, funcionário e motivo.</summary>
        public bool ConfirmarPagoManual(string id, string funcionarioId, string motivo, DateTime dataPagamento)
        {
            // Marks the manual path with confirmada_manual = 1 and records who confirmed and why.
            // end_to_end_id, the payer fields and gateway_resposta keep their earlier values.
            string sql = @"
                UPDATE transacao_pix SET
                    status = @StatusPago,
                    confirmada_manual = 1,
                    funcionario_id = @FuncionarioId,
                    motivo_confirmacao_manual = @Motivo,
                    data_pagamento = @DataPagamento
                WHERE id = @Id AND status = @StatusPendente";

            var conn = Core.Conexao.GetConexaoMov();
            int linhas = conn.Execute(sql, new
            {
                Id = id,
                StatusPago = (int)StatusCobrancaPixPDV.Pago,
                StatusPendente = (int)StatusCobrancaPixPDV.Pendente,
                FuncionarioId = funcionarioId,
                Motivo = motivo,
                DataPagamento = dataPagamento
            });
            // The result follows the same rule as ConfirmarPago: false when the id is unknown or
            // the charge is no longer Pendente.
            return linhas > 0;
        }

        /// <summary>Transição atômica pendente→Expirada|Cancelada.</summary>
        public bool MarcarTerminal(string id, StatusCobrancaPixPDV status,
            string motivoCancelamento = null, string gatewayResposta = null)
        {
            // The status argument is written as given, cast to int. motivo_cancelamento is always
            // overwritten, so a null reason clears it, while gateway_resposta keeps its stored
            // value when the argument is null.
            string sql = @"
                UPDATE transacao_pix SET
                    status = @Status,
                    motivo_cancelamento = @MotivoCancelamento,
                    gateway_resposta = COALESCE(@GatewayResposta, gateway_resposta)
                WHERE id = @Id AND status = @StatusPendente";

            var conn = Core.Conexao.GetConexaoMov();
            int linhas = conn.Execute(sql, new
            {
                Id = id,
                Status = (int)status,
                StatusPendente = (int)StatusCobrancaPixPDV.Pendente,
                MotivoCancelamento = motivoCancelamento,
                GatewayResposta = gatewayResposta
            });
            // False when the charge does not exist or is no longer Pendente.
            return linhas > 0;
        }

        /// <summary>Vincula a cobrança à venda.</summary>
        public void VincularVenda(string id, string vendaId)
        {
            // There is no status condition, so the link is made in any state and replaces any
            // earlier venda_id. The affected-row count is not checked.
            string sql = "UPDATE transacao_pix SET venda_id = @VendaId WHERE id = @Id";
            var conn = Core.Conexao.GetConexaoMov();
            conn.Execute(sql, new { Id = id, VendaId = vendaId });
        }
    }
}
