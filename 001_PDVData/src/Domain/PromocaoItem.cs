/*
 * Empty subclass exposing the stock PromocaoItem under the data layer namespace.
 */
namespace PDV.Data.Domain
{
    public class PromocaoItem : PDV.Domain.Estoque.PromocaoItem
    {
    }
}
