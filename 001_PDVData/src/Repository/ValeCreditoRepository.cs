/*
 * Reads a customer's credit vouchers from the vale_credito table, through Conexao.GetConexaoCad,
 * for use as a payment method. Both queries return an empty list or false when the key inputs are
 * blank or the table does not exist. Voucher numbers are matched ignoring leading zeros and letter
 * case. A connection passed to the constructor replaces the default one for every query.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Leitura da tabela vale_credito: vales do cliente aplicáveis como forma de pagamento.
    /// </summary>
    public class ValeCreditoRepository
    {
        private const string SQL_VALE_CREDITO = @"SELECT vale_credito.codigo_interno as CodigoInterno, vale_credito.numero as Numero,
                                           vale_credito.cliente_id as ClienteId, vale_credito.empresa_id as EmpresaId,
                                           vale_credito.valor as Valor, vale_credito.valor_original as ValorOriginal,
                                           vale_credito.situacao as Situacao
                                       FROM vale_credito
                                       ";

        /// <summary>
        /// When set, this connection is used by every query instead of Conexao.GetConexaoCad(), and
        /// this class does not close it.
        /// </summary>
        private readonly IDbConnection _conexaoOverride;

        public ValeCreditoRepository() { }

        // Permite usar outra conexão no lugar da padrão.
        public ValeCreditoRepository(IDbConnection conexao)
        {
            _conexaoOverride = conexao;
        }

        /// <summary>Vales aproveitáveis do cliente nesta loja (empresa).</summary>
        public List<ValeCredito> GetValesDisponiveis(string clienteId, string empresaId, string numero = null)
        {
            if (string.IsNullOrWhiteSpace(clienteId) || string.IsNullOrWhiteSpace(empresaId))
                return new List<ValeCredito>();

            var conn = _conexaoOverride ?? Conexao.GetConexaoCad();
            // A database without the vale_credito table yields an empty list instead of an SQL
            // error.
            if (!SqliteSchemaHelper.TabelaExiste(conn, "vale_credito"))
                return new List<ValeCredito>();

            // Only vouchers still marked Disponivel with a positive balance qualify, so a voucher
            // spent down to zero is left out even if it is still Disponivel.
            string where =
                @"WHERE cliente_id = @ClienteId AND empresa_id = @EmpresaId
                              AND situacao = 'Disponivel' AND valor > 0";
            // Número normalizado: "000002" no balcão casa com "2" no cadastro e vice-versa.
            if (!string.IsNullOrWhiteSpace(numero))
                where += " AND LTRIM(numero, '0') = LTRIM(@Numero, '0') COLLATE NOCASE";

            var sb = new StringBuilder();
            sb.AppendLine(SQL_VALE_CREDITO);
            sb.AppendLine(where);
            // Ordering by codigo_interno keeps the list in the same order between calls.
            sb.AppendLine("ORDER BY codigo_interno");

            // Numero is always sent as a parameter, and when it is blank the query text does not
            // reference it.
            return conn.Query<ValeCredito>(sb.ToString(), new { ClienteId = clienteId, EmpresaId = empresaId, Numero = numero }).AsList();
        }

        /// <summary>Indica se o cliente tem vale disponível com esse número em outra empresa.</summary>
        public bool ExisteValeDoClienteEmOutraEmpresa(string clienteId, string empresaAtualId, string numero)
        {
            if (string.IsNullOrWhiteSpace(clienteId) || string.IsNullOrWhiteSpace(numero))
                return false;

            var conn = _conexaoOverride ?? Conexao.GetConexaoCad();
            if (!SqliteSchemaHelper.TabelaExiste(conn, "vale_credito"))
                return false;

            // When empresaAtualId is null, the first test is true and vouchers from every company
            // count. For example, with clienteId "C1", numero "002" and empresaAtualId null, a
            // Disponivel voucher "2" belonging to C1 in any company makes the result true.
            const string SQL_OUTRA_EMPRESA = @"SELECT COUNT(1) FROM vale_credito
                  WHERE cliente_id = @ClienteId
                    AND (@EmpresaAtualId IS NULL OR empresa_id <> @EmpresaAtualId)
                    AND situacao = 'Disponivel' AND valor > 0
                    AND LTRIM(numero, '0') = LTRIM(@Numero, '0') COLLATE NOCASE";
            long n = conn.ExecuteScalar<long>(SQL_OUTRA_EMPRESA, new
            {
                ClienteId = clienteId,
                EmpresaAtualId = empresaAtualId,
                Numero = numero
            });
            // Any count above zero, not just exactly one, means such a voucher exists.
            return n > 0;
        }
    }
}
