/*
 * Request shapes for synchronization: one sale with its items and payments, a batch of such sales,
 * a movement with its titles, and a list of record ids held as strings.
 */
using PDV.Domain.Financeiro;
using PDV.Domain.Vendas;
using System.Collections.Generic;

namespace PDV.Domain.Request
{
    public class SincronizarVendaPDVRequestDto
    {
        public Venda Venda { get; set; }
        public List<VendaItem> VendaItens { get; set; }
        public List<VendaPag> VendaPagamentos { get; set; }
    }

    public class SincronizarVendasPDVRequestDto
    {
        public List<SincronizarVendaPDVRequestDto> Vendas { get; set; }
    }

    public class SincronizarMovimentoPDVRequestDto
    {
        public Movimento Movimento { get; set; }
        public List<MovimentoTitulo> Titulos { get; set; }
    }

    public class SincronizarRegistroPDVRequestDto
    {
        /// <summary>
        /// Ids travel here as strings, not Guid values, and the list is null until assigned.
        /// </summary>
        public List<string> ListaGuid { get; set; }
    }
}
