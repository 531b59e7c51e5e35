/*
 * Empty subclass exposing the domain Usuario under the data layer namespace.
 */
namespace PDV.Data.Domain.Sistema
{
    public class Usuario : PDV.Domain.Sistema.Usuario
    {
    }
}
