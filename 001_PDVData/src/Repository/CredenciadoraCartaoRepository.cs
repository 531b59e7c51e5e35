using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Financeiro;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Leitura SQLite da tabela credenciadora_cartao.
    /// </summary>
    public class CredenciadoraCartaoRepository
    {
        private const string SQL_QUERY = @"SELECT id, descricao AS Descricao, cnpj AS Cnpj FROM credenciadora_cartao";

        /// <summary>
        /// The id is not checked. A null id matches no row and returns null.
        /// </summary>
        public CredenciadoraCartao GetById(string id)
        {
            var conn = Conexao.GetConexaoCad();
            // If the table does not exist, returns null instead of letting the query fail.
            if (!SqliteSchemaHelper.TabelaExiste(conn, "credenciadora_cartao")) return null;
            const string sql = SQL_QUERY + " WHERE id = @Id";
            return conn.QueryFirstOrDefault<CredenciadoraCartao>(sql, new { Id = id });
        }

        public IEnumerable<CredenciadoraCartao> GetAll()
        {
            var conn = Conexao.GetConexaoCad();
            if (!SqliteSchemaHelper.TabelaExiste(conn, "credenciadora_cartao"))
                return Enumerable.Empty<CredenciadoraCartao>();
            return conn.Query<CredenciadoraCartao>(SQL_QUERY);
        }

        /// <summary>
        /// Resolve a credenciadora pelo nome da rede, considerando só cadastros com CNPJ.
        /// Tenta primeiro o nome exato e depois o prefixo; sem resultado único, retorna null.
        /// </summary>
        public CredenciadoraCartao ResolverPorRede(string rede)
        {
            if (string.IsNullOrWhiteSpace(rede)) return null;

            string alvo = Normalizar(rede);
            if (alvo.Length == 0) return null;

            // Only entries with a CNPJ are candidates.
            var donos = GetAll().Where(c => !string.IsNullOrEmpty(c.Cnpj)).ToList();
            if (donos.Count == 0) return null;

            // A) nome exato.
            var exatos = donos.Where(c => Normalizar(c.Descricao) == alvo).ToList();
            // Two exact matches are ambiguous. They fall through to the prefix step, where both
            // match again, so the result is null.
            if (exatos.Count == 1) return exatos[0];

            // B) prefixo nos dois sentidos — só quando um único cadastro casa.
            var parciais = donos.Where(c =>
            {
                var d = Normalizar(c.Descricao);
                // Empty names are skipped, since an empty prefix would match every network.
                // Example: "Cielo" matches "CIELO SA" (normalized to "CIELOSA") by prefix.
                return d.Length > 0 && (d.StartsWith(alvo) || alvo.StartsWith(d));
            }).ToList();
            if (parciais.Count == 1) return parciais[0];

            return null;
        }

        private static string Normalizar(string texto)
        {
            // Keeps only letters and digits, upper-cased, e.g. "Rede-Card 1" becomes "REDECARD1".
            return new string((texto ?? string.Empty).Where(char.IsLetterOrDigit).ToArray())
                       .ToUpperInvariant();
        }
    }
}
