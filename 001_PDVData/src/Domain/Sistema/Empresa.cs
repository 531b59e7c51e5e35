/*
 * Empty subclass exposing the domain Empresa under the data layer namespace.
 */
namespace PDV.Data.Domain.Sistema
{
    public class Empresa : PDV.Domain.Sistema.Empresa
    {
    }
}
