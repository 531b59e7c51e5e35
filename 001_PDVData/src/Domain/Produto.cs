namespace PDV.Data.Domain
{
    /// <summary>
    /// Empty subclass exposing the shared product type in the data layer namespace.
    /// </summary>
    public class Produto : PDV.Domain.Estoque.Produto
    {
    }
}
