/*
 * TEF operation kinds as strings: Pagamento or Estorno.
 */
namespace PDV.Domain.Vendas
{
    public static class TefOperacaoTipo
    {
        public const string Pagamento = "Pagamento";
        public const string Estorno = "Estorno";
    }
}
