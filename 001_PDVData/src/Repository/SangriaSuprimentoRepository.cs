using Dapper;
using PDV.Data.Core;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Repository for cash withdrawals and top-ups; both share one column layout and differ only by
    /// table name, "sangria" or "suprimento".
    /// </summary>
    public class SangriaSuprimentoRepository : CoreRepository<SangriaSuprimento>
    {
        #region Queries

        /// <summary>
        /// Column list without FROM; callers append the table so one projection serves both tables.
        /// </summary>
        private const string SQL_SELECT = @"
            SELECT id as Id, movimento_id as MovimentoId, data as Data, operador_id as OperadorId, empresa_id as EmpresaId, hora as Hora, valor as Valor, historico as Historico, sincronizacao_erro as SincronizacaoErro, sincronizacao_situacao as SincronizacaoSituacao";

        private const string SQL_FILTRO_MOVIMENTO = @"
            movimento_id = @MovimentoId";

        private const string SQL_FILTRO_SITUACAO = @"
            sincronizacao_situacao in @ListSituacao";

        #endregion Queries
        #region Métodos

        /// <summary>
        /// The table name is spliced into the SQL text, so it must come from the fixed strings
        /// passed by the public methods, never from user input.
        /// </summary>
        private void RegistrarSangriaSuprimento(SangriaSuprimento sangriaSuprimento, string tabela)
        {
            var conn = Conexao.GetConexaoMov();
            var sql = $@"
                INSERT INTO {tabela} (id, operador_id, movimento_id, empresa_id, data, hora, valor, historico, operador_nome, sincronizacao_situacao)
                VALUES (@Id, @OperadorId, @MovimentoId, @EmpresaId, @Data, @Hora, @Valor, @Historico, @OperadorNome, @SincronizacaoSituacao)";

            // Inserts into the movement database; a duplicate Id fails only if the table has a key
            // on id, which is enforced by the database, not here.
            conn.Execute(sql, sangriaSuprimento);
        }

        public void RegistrarSangria(SangriaSuprimento sangria)
        {
            RegistrarSangriaSuprimento(sangria, "sangria");
        }

        public void RegistrarSuprimento(SangriaSuprimento suprimento)
        {
            RegistrarSangriaSuprimento(suprimento, "suprimento");
        }

        /// <summary>
        /// Monta a <see cref="StringBuilder"/> para a query _Select_ de busca pelo Id
        /// </summary>
        /// <param name="tipo">Tipo da tabela da query, sendo Sangria ou Suprimento</param>
        /// <returns>Retorna a montagem do <see cref="StringBuilder"/> para a query de busca pelo Id</returns>
        private StringBuilder GetByIdQuery(string tipo)
        {
            StringBuilder query = new StringBuilder();

            query.AppendLine(SQL_SELECT);
            query.AppendLine($"FROM {tipo}");
            query.AppendLine("WHERE id = @Id");

            return query;
        }

        /// <summary>
        /// Busca a <see cref="Sangria"/> pelo Id
        /// </summary>
        /// <param name="id">Id da <see cref="Sangria"/></param>
        /// <returns>Retorna a <see cref="Sangria"/> pesquisada</returns>
        public Sangria GetSangriaById(string id)
        {
            // Passes the table name literally; the shared projection maps onto Sangria because
            // both types read the same columns.
            StringBuilder query = GetByIdQuery("sangria");

            var conn = Conexao.GetConexaoMov();
            var parameter = new { Id = id };
            // FirstOrDefault returns null when no row matches the id.
            return conn.Query<Sangria>(query.ToString(), parameter).FirstOrDefault();
        }

        /// <summary>
        /// Busca a <see cref="Suprimento"/> pelo Id
        /// </summary>
        /// <param name="id">Id da <see cref="Suprimento"/></param>
        /// <returns>Retorna a <see cref="Suprimento"/> pesquisada</returns>
        public Suprimento GetSuprimentoById(string id)
        {
            StringBuilder query = GetByIdQuery("suprimento");

            var conn = Conexao.GetConexaoMov();
            var parameter = new { Id = id };
            return conn.Query<Suprimento>(query.ToString(), parameter).FirstOrDefault();
        }

        /// <summary>
        /// Busca todas as sangrias ou suprimentos (<see cref="SangriaSuprimento"/>) através do movimento
        /// </summary>
        /// <param name="tipo">Tipo de objeto a ser pesquisado no banco de dados <see cref="TipoTransferenciaPDV"/></param>
        /// <param name="movimentoId">Id do movimento</param>
        public List<SangriaSuprimento> GetAllSuprimentoSangria(string movimentoId, TipoTransferenciaPDV tipo)
        {
            // The enum's name becomes the table name, so the enum member names must match the
            // table names exactly.
            StringBuilder query = new StringBuilder();

            query.AppendLine(SQL_SELECT);
            query.AppendLine($"FROM {tipo}");

            StringBuilder queryWhere = new StringBuilder();

            var conn = Conexao.GetConexaoMov();
            // With a null or empty movimentoId no WHERE is added and every row of the table is
            // returned.
            if (!string.IsNullOrEmpty(movimentoId))
            {
                queryWhere.AppendLine("WHERE");
                queryWhere.AppendLine(SQL_FILTRO_MOVIMENTO);
            }

            // The parameter is always passed; Dapper ignores it when the SQL has no @MovimentoId.
            var parameter = new { MovimentoId = movimentoId };

            query.AppendLine(queryWhere.ToString());
            return conn.Query<SangriaSuprimento>(query.ToString(), parameter).ToList();
        }

        /// <summary>
        /// T must be mappable from the shared projection; the table again comes from the enum name.
        /// </summary>
        public List<T> GetAllSuprimentoSangriaSincronizacao<T>(TipoTransferenciaPDV tipo, List<SituacaoSincronizacaoPDV> situacao)
        {
            StringBuilder query = new StringBuilder();

            query.AppendLine(SQL_SELECT);
            query.AppendLine($"FROM {tipo}");

            StringBuilder queryWhere = new StringBuilder();

            var conn = Conexao.GetConexaoMov();

            // Builds one placeholder per status, e.g. three statuses give "@Situacao0, @Situacao1,
            // @Situacao2".
            string inSituacoes = string.Join(", ", situacao.Select((_, index) => $"@Situacao{index}"));
            // An empty list yields "IN ()", so callers must pass at least one status.
            queryWhere.AppendLine($"WHERE sincronizacao_situacao IN ({inSituacoes})");

            query.AppendLine(queryWhere.ToString());

            var query1 = query.ToString();

            var parameters = new DynamicParameters();

            for (int i = 0; i < situacao.Count; i++)
            {
                // Parameter names must follow the same index order as the placeholders built
                // above.
                parameters.Add($"@Situacao{i}", situacao[i]);
            }

            return conn.Query<T>(query1.ToString(), parameters).ToList();
        }

        #endregion Métodos
    }
}
