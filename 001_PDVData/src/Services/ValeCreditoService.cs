/*
 * Asks the Gestor API over GET for a client's available credit vouchers, optionally narrowed by
 * company and voucher number, and returns the API's result wrapper unchanged.
 */
using System;
using System.Collections.Generic;
using PDV.Data.Core;
using PDV.Data.Rest;
using PDV.Domain.Result;

namespace PDV.Data.Services
{
    /// <summary>
    /// Busca no Gestor os vales-crédito disponíveis de um cliente.
    /// </summary>
    public class ValeCreditoService
    {
        public ResultDto<List<PDVValeCreditoResultDto>> BuscarValesDisponiveis(string clienteId, string empresaId, string numero = null)
        {
            if (string.IsNullOrWhiteSpace(clienteId))
                throw new ArgumentException("Cliente não informado.", nameof(clienteId));

            // Every value is escaped with Uri.EscapeDataString and blank optional filters are
            // dropped, so clienteId "a b" alone gives pdv/valecredito?cliente=a%20b.
            string q = "pdv/valecredito?cliente=" + Uri.EscapeDataString(clienteId);
            if (!string.IsNullOrWhiteSpace(empresaId))
                q += "&empresa=" + Uri.EscapeDataString(empresaId);
            if (!string.IsNullOrWhiteSpace(numero))
                q += "&numero=" + Uri.EscapeDataString(numero);

            return PDVClient.Get<ResultDto<List<PDVValeCreditoResultDto>>>(q);
        }
    }
}
