/*
 * Stores and reads the per-titulo lines of a movimento in movimento_titulo through
 * Conexao.GetConexaoMov. Lines are listed by movimento, optionally narrowed to one titulo. They
 * are inserted with a new Guid id and later updated by id with new amounts and saldo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Financeiro;
using PDV.Data.Domain.Sistema;

namespace PDV.Data.Repository
{
    public class MovimentoTituloRepository
    {
        /// <summary>
        /// Only id and titulo_descricao are prefixed with the table name. The other columns are
        /// unqualified, which works while the query reads this one table.
        /// </summary>
        const string SQL_SELECT_MOVIMENTO_TITULO = @"SELECT movimento_titulo.id as Id, movimento_titulo.titulo_descricao as TituloDescricao, valor_entrada as ValorEntrada, valor_saida as ValorSaida, valor_conferencia as ValorConferencia, 
                            valor_diferenca as ValorDiferenca, titulo_id as TituloId, movimento_id AS MovimentoId, saldo as Saldo, titulo_tipo_titulo as TituloTipoTitulo, titulo_tipo_recebimento as TituloTipoRecebimento,
                            titulo_codigo_interno as TituloCodigoInterno
                            FROM movimento_titulo";
        /// <summary>
        /// saldo is not inserted here; only Update writes it.
        /// </summary>
        const string SQL_CREATE_MOVIMENTO_TITULO = @"INSERT INTO movimento_titulo 
                            (id, valor_entrada, valor_saida, valor_conferencia, valor_diferenca, titulo_id, movimento_id, titulo_descricao, titulo_tipo_titulo, titulo_tipo_recebimento, titulo_codigo_interno) VALUES
                            (@Id, @ValorEntrada, @ValorSaida, @ValorConferencia, @ValorDiferenca, @TituloId, @MovimentoId, @TituloDescricao, @TituloTipoTitulo, @TituloTipoRecebimento, @TituloCodigoInterno)";
        const string SQL_UPDATE_MOVIMENTO_TITULO = @"UPDATE movimento_titulo SET
                            valor_entrada = @ValorEntrada, valor_saida = @ValorSaida, saldo = @Saldo,
                            valor_conferencia = @ValorConferencia, valor_diferenca = @ValorDiferenca
                            WHERE id = @Id";
        /// <summary>
        /// tituloId is optional. When it is null or empty, only movimento_id filters the rows;
        /// otherwise the AND clause narrows them to that titulo. TituloId is bound in both cases.
        /// </summary>
        public List<MovimentoTitulo> GetMovimentoTitulos(string movimentoId, string tituloId = null)
        {
            var dbConnection = Conexao.GetConexaoMov();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_SELECT_MOVIMENTO_TITULO);
            sql.AppendLine(" WHERE movimento_id = @MovimentoId");
            if (!string.IsNullOrEmpty(tituloId))
            {
                sql.AppendLine(" AND titulo_id = @TituloId");
            }
            return dbConnection.Query<MovimentoTitulo>(sql.ToString(), new { MovimentoId = movimentoId, TituloId = tituloId }).ToList();
        }

        public void Create(MovimentoTitulo movimentoTitulo)
        {
            // A new Guid string replaces any Id already set. The caller can read the new Id from
            // the object after the call.
            movimentoTitulo.Id = Guid.NewGuid().ToString();
            var dbConnection = Conexao.GetConexaoMov();
            var rowsAffected = dbConnection.Execute(SQL_CREATE_MOVIMENTO_TITULO, movimentoTitulo);
            if (rowsAffected == 0)
            {
                throw new Exception("Erro ao criar movimento título.");
            }
        }

        public void Update(MovimentoTitulo movimentoTitulo)
        {
            var dbConnection = Conexao.GetConexaoMov();
            // Zero affected rows means no row had this Id, and this is reported as an exception
            // rather than passing silently.
            var rowsAffected = dbConnection.Execute(SQL_UPDATE_MOVIMENTO_TITULO, movimentoTitulo);
            if (rowsAffected == 0)
            {
                throw new Exception("Erro ao atualizar movimento título.");
            }

        }
    }
}
