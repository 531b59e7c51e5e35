/*
 * Reads payment plans from plano_pagamento through Dapper, building each query from the shared
 * SQL_PLANO column list plus an optional filter or join. Single-plan lookups return null when
 * nothing matches. The list methods return every row that passes their conditions.
 */
using PDV.Data.Domain;
using PDV.Data.Domain.Financeiro;
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace PDV.Data.Repository
{
    public class PlanoPagamentoRepository
    {
        /// <summary>
        /// Aliases columns to PlanoPagamento properties, and qualifies id and descricao with the
        /// table name before INNER_JOIN_TITULO is appended.
        /// </summary>
        private const string SQL_PLANO = @"SELECT codigo_interno as CodigoInterno, plano_pagamento.id, plano_pagamento.descricao, quantidade_parcelas as QuantidadeParcelas, intervalo_dias as IntervaloDias, tipo_intervalo as TipoIntervalo,condicao_pagamento as CondicaoPagamento, desconto_padrao as DescontoPadrao FROM plano_pagamento";

        /// <summary>
        /// Keeps only plans with more than one installment whose condicao_pagamento text starts
        /// with "00/".
        /// </summary>
        private const string FILTRO_PLANO = @"WHERE quantidade_parcelas > 1  AND condicao_pagamento LIKE '00/%'";

        private const string INNER_JOIN_TITULO = @"INNER join plano_pagamento_titulo on plano_pagamento_titulo.plano_pagamento_id = plano_pagamento.id";

        private const string WHERE_TITULO = @"WHERE plano_pagamento_titulo.titulo_id = @TituloId";

        /// <summary>
        /// A zero or negative entry value returns all plans. Any positive value, such as 50,
        /// appends FILTRO_PLANO.
        /// </summary>
        public IEnumerable<PlanoPagamento> GetListaPlanoPagamento(decimal valorEntrada = 0)
        {
            IDbConnection conn = Core.Conexao.GetConexaoCad();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PLANO);

            if (valorEntrada > 0)
            {
                sql.AppendLine(FILTRO_PLANO);
            }

            return conn.Query<PlanoPagamento>(sql.ToString());
        }

        public PlanoPagamento GetById(string id)
        {
            IDbConnection conn = Core.Conexao.GetConexaoCad();
       
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PLANO);
            sql.AppendLine("WHERE id = @Id");

            return conn.QueryFirstOrDefault<PlanoPagamento>(sql.ToString(), new { Id = id });
        }

        public PlanoPagamento GetByCodigoInterno(string codigoInterno)
        {
            IDbConnection conn = Core.Conexao.GetConexaoCad();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PLANO);
            sql.AppendLine("WHERE codigo_interno = @CodigoInterno");

            return conn.QueryFirstOrDefault<PlanoPagamento>(sql.ToString(), new { CodigoInterno = codigoInterno });
        }

        /// <summary>
        /// Returns plans linked to the given titulo through plano_pagamento_titulo that have 0 or 1
        /// installments. titulo must not be null, because titulo.Id is read to build the parameter.
        /// </summary>
        public IEnumerable<PlanoPagamento> GetListaPlanoPagamentoPorTituloAvista(Titulo titulo)
        {
            IDbConnection conn = Core.Conexao.GetConexaoCad();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PLANO);
            sql.AppendLine(INNER_JOIN_TITULO);
            sql.AppendLine(WHERE_TITULO);
            sql.AppendLine("AND quantidade_parcelas BETWEEN 0 AND 1");

            return conn.Query<PlanoPagamento>(sql.ToString(), new { TituloId = titulo.Id });
        }
    }
}
