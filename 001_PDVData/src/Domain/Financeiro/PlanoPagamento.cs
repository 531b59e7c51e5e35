/*
 * Empty subclass exposing the domain PlanoPagamento under the data layer namespace.
 */
namespace PDV.Data.Domain.Financeiro
{
    public class PlanoPagamento : PDV.Domain.Financeiro.PlanoPagamento
    {
    }
}
