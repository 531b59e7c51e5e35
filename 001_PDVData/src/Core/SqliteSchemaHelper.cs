using Dapper;
using System;
using System.Data;
using System.Linq;

namespace PDV.Data.Core
{
    /// <summary>
    /// Helper para inspeção de schema SQLite, usado na aplicação de DDL idempotente
    /// do padrão Sync (Bloco 4.1 de <c>id_pendencias.md</c>).
    /// </summary>
    /// <remarks>
    /// <para>
    /// SQLite não suporta <c>ALTER TABLE IF NOT EXISTS</c> direto. Os
    /// métodos aqui fornecidos permitem checar existência de coluna
    /// ou tabela antes de executar APPLY de migrations.
    /// </para>
    /// <para>
    /// Uso típico em handlers de migração:
    /// <code>
    /// using var conexao = new ConexaoSqlite(caminhoDb);
    /// conexao.AbrirUmaVez();
    /// var c = conexao.Conexao;
    ///
    /// if (!SqliteSchemaHelper.ColunaExiste(c, &quot;NotaFiscal&quot;, &quot;RowVersion&quot;))
    /// {
    ///     c.Execute(&quot;ALTER TABLE NotaFiscal ADD COLUMN RowVersion INTEGER NOT NULL DEFAULT 0&quot;);
    /// }
    /// </code>
    /// </para>
    /// </remarks>
    public static class SqliteSchemaHelper
    {
        /// <summary>
        /// Verifica se uma coluna existe em uma tabela específica via
        /// <c>PRAGMA table_info</c>.
        /// </summary>
        /// <param name="conexao">Conexão aberta.</param>
        /// <param name="tabela">Nome da tabela.</param>
        /// <param name="coluna">Nome da coluna.</param>
        /// <returns><c>true</c> se a coluna existe, <c>false</c> caso contrário.</returns>
        public static bool ColunaExiste(IDbConnection conexao, string tabela, string coluna)
        {
            // PRAGMA table_info retorna (cid, name, type, notnull, dflt_value, pk)
            var tabelaEscapada = tabela?.Replace("\"", "\"\"");
            // The table name is quoted and its inner double quotes doubled, so an odd name can't
            // end the identifier early. For example, a"b becomes "a""b".
            var colunas = conexao.Query<PragmaTableInfo>(
                $"PRAGMA table_info(\"{tabelaEscapada}\");");

            // The match ignores case because SQLite treats column names without regard to case. A
            // table that doesn't exist yields no rows, so the answer is false rather than an
            // error.
            return colunas.Any(c => string.Equals(c.name, coluna, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Verifica se uma tabela existe no schema atual.
        /// </summary>
        public static bool TabelaExiste(IDbConnection conexao, string tabela)
        {
            // The name here is a bound parameter, so no escaping is needed. The match against
            // sqlite_master is exact, and views don't count.
            var n = conexao.ExecuteScalar<long>(
                "SELECT COUNT(1) FROM sqlite_master WHERE type = 'table' AND name = @tabela;",
                new { tabela });
            return n > 0;
        }

        private class PragmaTableInfo
        {
            public string name { get; set; }
        }
    }
}
