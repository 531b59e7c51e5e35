/*
 * Records one TEF operation for a sale payment: its type, amount, state, NSU, authorization and
 * network. The state, type and start and end dates are plain strings, and TefOperacaoEstado and
 * TefOperacaoTipo define string constants for the first two.
 */
namespace PDV.Domain.Vendas
{
    public class TefOperacao
    {
        public string OpId { get; set; }
        public string VendaId { get; set; }
        public string PagamentoId { get; set; }
        public string Tipo { get; set; }
        public decimal Valor { get; set; }
        public string Estado { get; set; }
        public string Nsu { get; set; }
        public string Autorizacao { get; set; }
        public string Rede { get; set; }
        public string Finalizacao { get; set; }
        public string DataInicio { get; set; }
        public string DataFim { get; set; }
        public string Detalhe { get; set; }
        public string OperadorId { get; set; }
    }
}
