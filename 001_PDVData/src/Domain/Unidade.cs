/*
 * Empty subclass exposing the stock Unidade under the data layer namespace.
 */
namespace PDV.Data.Domain
{
    public class Unidade : PDV.Domain.Estoque.Unidade
    {
    }
}
