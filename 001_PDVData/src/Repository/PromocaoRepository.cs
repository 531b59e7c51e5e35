/*
 * Reads promotion items from promocao_item through Dapper. The price queries pass the current
 * date, time and weekday as parameters so that SQL_VALOR_VENDA keeps only promotions in effect
 * now. It then takes the one with the lowest prioridade value. GetValorPromocao reduces that to a
 * decimal, returning 0 when no promotion applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PDV.Data.Domain;
using PDV.Data.Core;
using Dapper;
using System.Text;

namespace PDV.Data.Repository
{
    public class PromocaoRepository
    {
        /// <summary>
        /// Selects every promocao_item row with no filter.
        /// </summary>
        private const string SQL_SELECT = @"
            SELECT id,
                   promocao_id as PromocaoId,
                   produto_id as ProdutoId,
                   valor_venda as ValorVenda,
                   data_inicial as DataInicial,
                   data_final as DataFinal,
                   dias_promocao as DiasPromocao,
                   prioridade as Prioridade,
                   tipo_periodo as TipoPeriodo,
                   descricao as Descricao
            FROM promocao_item;
        ";

        /// <summary>
        /// A row is active when both dates are null or today lies between them, when the current
        /// time is within any hour bounds that are set, and when dias_promocao is null or contains
        /// the weekday digit. For example, on a Wednesday the weekday digit is "3", and "1,3,5"
        /// contains it. A row with only one of the two dates set fails the date test. Only the row
        /// with the lowest prioridade is kept.
        /// </summary>
        private const string SQL_VALOR_VENDA = @"
            SELECT valor_venda as ValorVenda 
                FROM promocao_item
                WHERE produto_id = @ProdutoId
                AND ((data_inicial is null and data_final is null) or (@DataAtual BETWEEN data_inicial AND data_final))
                AND (hora_inicial IS NULL OR (@HoraAtual >= hora_inicial))
                AND (hora_final IS NULL OR (@HoraAtual <= hora_final))
                AND (dias_promocao IS NULL OR instr(dias_promocao, @DiaAtual) > 0)
                ORDER BY prioridade
                LIMIT 1
        ";

        /// <summary>
        /// Returns null when no promocao_item has that id.
        /// </summary>
        public PromocaoItem GetById(string codigo)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            var sql = @"
            SELECT id,
                   promocao_id as PromocaoId,
                   produto_id as ProdutoId,
                   valor_venda as ValorVenda,
                   data_inicial as DataInicial,
                   data_final as DataFinal,
                   dias_promocao as DiasPromocao,
                   prioridade as Prioridade,
                   tipo_periodo as TipoPeriodo,
                   descricao as Descricao
            FROM promocao_item
         WHERE id = @Id";

            return conn.QueryFirstOrDefault<PromocaoItem>(sql, new { Id = codigo });
        }

        /// <summary>
        /// Because SQL_VALOR_VENDA ends with LIMIT 1 and selects only valor_venda, the list holds
        /// at most one item, and only ValorVenda is filled.
        /// </summary>
        public List<PromocaoItem> GetPromocao(string codigoProduto)
        {
            IDbConnection conn = Conexao.GetConexaoCad();
            conn.Query<PromocaoItem>(SQL_SELECT, new { ProdutoId = codigoProduto });

            return conn.Query<PromocaoItem>(SQL_VALOR_VENDA, new
            {
                ProdutoId = codigoProduto,
                DataAtual = DateTime.Now.Date,
                HoraAtual = DateTime.Now.TimeOfDay.ToString("hh\\:mm\\:ss"),
                DiaAtual = ((int)DateTime.Now.DayOfWeek).ToString(),
            }).ToList();
        }

        public decimal GetValorPromocao(string codigoProduto)
        {
            var conn = Conexao.GetConexaoCad();

            var sql = new StringBuilder(SQL_VALOR_VENDA);

            // Reading the value as decimal? lets an empty result or a null valor_venda come back
            // as null rather than fail.
            var valorVenda = conn.Query<decimal?>(sql.ToString(), new
            {
                ProdutoId = codigoProduto,
                DataAtual = DateTime.Now.Date,
                HoraAtual = DateTime.Now.TimeOfDay.ToString("hh\\:mm\\:ss"),
                DiaAtual = ((int)DateTime.Now.DayOfWeek).ToString(),
            });

            // A result of 0 covers both "no active promotion" and a promotion whose price is null.
            return valorVenda.FirstOrDefault() ?? 0;
        }
    }
}
