/*
 * Keeps movimento records, each with an opening and a closing, through Conexao.GetConexaoMov. A
 * record is inserted with a fresh Guid id and the next sequencia number. It is later updated by id
 * with its closing totals, and its opening and closing synchronization status are written
 * separately. GetListaMovimento builds a WHERE clause from optional request filters.
 * GetMovimentoAberto uses it to find an operator's single open record, and it throws when more
 * than one is open or when the cash mode is not per-operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Data.Domain.Sistema;
using PDV.Data.Enums;
using PDV.Data.Request;

namespace PDV.Data.Repository
{
    public class MovimentoRepository
    {
        /// <summary>
        /// Every column is aliased to its Movimento property name. Get and GetListaMovimento both
        /// start from this text and append a filter to it.
        /// </summary>
        const string SQL_SELECT_MOVIMENTO = @"SELECT id as Id, operador_id as OperadorId, operador_nome as OperadorNome, data_abertura as DataAbertura, hora_abertura As HoraAbertura, valor_abertura as ValorAbertura, 
                            data_fechamento as DataFechamento, hora_fechamento as HoraFechamento, total_suprimento as TotalSuprimento, total_sangria as TotalSangria, total_venda as TotalVenda,
                            situacao as Situacao, empresa_id as EmpresaId,
                            sincronizacao_situacao_abertura AS SincronizacaoSituacaoAbertura,
                            sincronizacao_erro_abertura AS SincronizacaoErroAbertura,
                            sincronizacao_situacao_fechamento AS SincronizacaoSituacaoFechamento,
                            sincronizacao_erro_fechamento AS SincronizacaoErroFechamento,
                            qtde_venda as QtdeVenda, qtde_suprimento as QtdeSuprimento, qtde_sangria as QtdeSangria,
                            terminal_id as TerminalId, terminal_descricao as TerminalDescricao, sequencia as Sequencia,
                            saldo as Saldo, conta_corrente_id as ContaCorrenteId
                            FROM movimento";
        /// <summary>
        /// Only opening-side columns are inserted here. The closing date, totals and counts are
        /// written later by Update.
        /// </summary>
        const string SQL_CREATE_MOVIMENTO = @"INSERT INTO movimento 
                            (id, operador_id, valor_abertura, situacao,  empresa_id, data_abertura, 
                            hora_abertura, operador_nome, terminal_id, terminal_descricao, sequencia, 
                            sincronizacao_situacao_abertura, sincronizacao_situacao_fechamento, conta_corrente_id) 
                            VALUES
                            (@Id, @OperadorId, @ValorAbertura, @Situacao,  @EmpresaId, @DataAbertura, 
                            @HoraAbertura, @OperadorNome, @TerminalId, @TerminalDescricao, @Sequencia, @SincronizacaoSituacaoAbertura, @SincronizacaoSituacaoFechamento, @ContaCorrenteId)";
        /// <summary>
        /// This statement has no WHERE of its own, and Update appends FILTRO_ID to it. Without that
        /// filter, every movimento row would be overwritten.
        /// </summary>
        const string SQL_UPDATE_MOVIMENTO =  @"UPDATE movimento SET 
                            data_fechamento = @DataFechamento, hora_fechamento = @HoraFechamento, situacao = @Situacao, total_sangria = @TotalSangria, 
                            total_suprimento = @TotalSuprimento, total_venda = @TotalVenda, qtde_venda = @QtdeVenda,
                            qtde_suprimento = @QtdeSuprimento, qtde_sangria = @QtdeSangria, saldo = @Saldo";

        const string FILTRO_ID = @"WHERE id = @Id";

        private static string BuildWhereClause(GetAllMovimentoRequest request)
        {
            List<string> whereConditions = new List<string>();
            if (request.Situacao != null)
            {
                whereConditions.Add("situacao = @Situacao");
            }
            
            // SituacaoSincronizacao must not be null, because Any() is called on it with no check.
            if (request.SituacaoSincronizacao.Any())
            {
                // Creates one numbered placeholder per item. These must match the names
                // GetListaMovimento binds in its loop, in the same order and numbering.
                var situacoesSincronizacao = string.Join(", ", request.SituacaoSincronizacao
                                    .Select((_, index) => $"@Situacao{index}"));
                whereConditions.Add($"sincronizacao_situacao_fechamento IN ({situacoesSincronizacao})");
            }

            if (!string.IsNullOrEmpty(request.OperadorId))
            {
                whereConditions.Add("operador_id = @OperadorId");
            }
            return whereConditions.Any() ? " WHERE " + string.Join(" AND ", whereConditions) : string.Empty;
        }
        /// <summary>
        /// Returns default when no row has this id.
        /// </summary>
        public Movimento Get(string id)
        {
            var dbConnection = Conexao.GetConexaoMov();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_SELECT_MOVIMENTO);
            sql.AppendLine(FILTRO_ID); 
            var result = dbConnection.Query<Movimento>(sql.ToString(), new { Id = id});
            return result.FirstOrDefault();
        }

        public List<Movimento> GetListaMovimento(GetAllMovimentoRequest request)
        {
            var dbConnection = Conexao.GetConexaoMov();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_SELECT_MOVIMENTO);           
            var whereClause = BuildWhereClause(request);
            sql.Append(whereClause);
            // Situacao and OperadorId are bound whether or not the WHERE clause refers to them.
            var parameters = new DynamicParameters();
            parameters.Add("Situacao", request.Situacao);
            parameters.Add("OperadorId", request.OperadorId);

            for (int i = 0; i < request.SituacaoSincronizacao.Count; i++)
            {
                parameters.Add($"@Situacao{i}", request.SituacaoSincronizacao[i]);
            }
            return dbConnection.Query<Movimento>(
                        sql.ToString(), 
                        parameters
                    ).ToList();
        }

        public void CreateMovimento(Movimento movimento)
        {
            // The Id is overwritten on every call, before validation, so any id the caller set is
            // replaced. The new id can be read back from the object after the insert.
            movimento.Id = Guid.NewGuid().ToString();

            if (string.IsNullOrEmpty(movimento.OperadorId))
            {
                throw new Exception("Operador não informado");
            }

            var dbConnection = Conexao.GetConexaoMov();

            // The next sequencia is the current maximum plus one. An empty table gives
            // COALESCE(NULL, 0) + 1 = 1, and a maximum of 7 gives 8.
            var sqlGetSequence = "SELECT COALESCE(MAX(sequencia), 0) + 1 FROM movimento";
            int sequence = dbConnection.ExecuteScalar<int>(sqlGetSequence);

            movimento.Sequencia = sequence;
            
            // All placeholders bind from movimento's properties, including the Sequencia just
            // assigned.
            var rowsAffected = dbConnection.Execute(SQL_CREATE_MOVIMENTO, movimento);
            if (rowsAffected == 0)
            {
                throw new Exception("Erro ao inserir movimento.");
            }           
        }

        /// <summary>
        /// Only the per-operator cash mode from AppInfo.ConfiguracaoGestor is handled, and any
        /// other TipoCaixa throws.
        /// </summary>
        public Movimento GetMovimentoAberto(VerificarMovimentoAbertoRequest request)
        {
            if(AppInfo.ConfiguracaoGestor.TipoCaixa == TipoCaixaPDV.CaixaPorOperador)
            {
                var listaMovimento = GetListaMovimento(new GetAllMovimentoRequest()
                {
                    OperadorId = request.OperadorId,
                    Situacao = SituacaoMovimento.Aberto
                });
                // More than one open movimento for the operator is an error that lists each of
                // them. Exactly one open movimento is returned, and none gives default.
                if(listaMovimento.Count() > 1)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach(var m in listaMovimento)
                    {
                        sb.AppendLine(m.ToString() + "\n");
                    }
                    throw new Exception($"Os seguintes movimentos estão em aberto para o operador:\n({sb})\nSerá necessário fechá-los antes de abrir novo movimento.");
                }
                return listaMovimento.FirstOrDefault();                                
            }
            else
            {
                throw new Exception("Tipo de caixa não implementado.");
            }           
        }

        /// <summary>
        /// Writes the closing fields and totals of an existing row by Id. Zero affected rows means
        /// no row had that Id, which raises an exception.
        /// </summary>
        public void Update(Movimento movimento)
        {
           var sql = new StringBuilder();
           sql.AppendLine(SQL_UPDATE_MOVIMENTO);
           sql.AppendLine(FILTRO_ID);            

           var dbConnection = Conexao.GetConexaoMov();
           
           var rowsAffected = dbConnection.Execute(sql.ToString(), movimento);
            if (rowsAffected == 0)
            {
                throw new Exception("Erro ao atualizar movimento.");
            }
        }

        /// <summary>
        /// Unlike CoreRepository's single status pair, movimento keeps separate opening and closing
        /// synchronization fields. All four are written here at once from the record.
        /// </summary>
        public void AtualizarSituacaoSincronizacao(Movimento registro)
        {
            var dbConnection = Conexao.GetConexaoMov();

            var sqlUpdate = @"UPDATE movimento 
                        SET 
                            sincronizacao_situacao_abertura = @SincronizacaoSituacaoAbertura, 
                            sincronizacao_erro_abertura = @SincronizacaoErroAbertura,
                            sincronizacao_situacao_fechamento = @SincronizacaoSituacaoFechamento, 
                            sincronizacao_erro_fechamento = @SincronizacaoErroFechamento
                        WHERE id = @Id";

            var linhasAfetadas = dbConnection.Execute(sqlUpdate, registro);

            if (linhasAfetadas == 0)
                throw new System.ApplicationException("Ocorreu um erro inesperado ao tentar atualizar a situacao da sincronizacao");
        }


    }
}
