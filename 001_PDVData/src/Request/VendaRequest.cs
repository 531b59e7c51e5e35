using System.Collections.Generic;
using PDV.Domain.Enum;
using PDV.Domain.Vendas;

namespace PDV.Data.Request
{
    public class GetAllVendaRequest
    {
        public string MovimentoId { get; set; }
        public SituacaoVendaPDV? SituacaoVenda { get; set; }
        public List<SituacaoSincronizacaoPDV> SituacaoSincronizacao { get; set; } = new List<SituacaoSincronizacaoPDV>();
    }

    public class AutorizarNFeRequest
    {
        public Venda Venda { get; set; }
        public List<VendaItem> Itens { get; set; }
        public List<VendaPag> Pagamentos { get; set; }
    }
}
