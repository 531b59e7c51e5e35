namespace PDV.Data.Domain
{
    /// <summary>
    /// Empty subclass exposing the shared person type in the data layer namespace.
    /// </summary>
    public class Pessoa : PDV.Domain.Pessoas.Pessoa
    {
    }
}
