/*
 * Empty subclass of the domain TributoTipoMov, adding no members of its own.
 */
namespace PDV.Data.Domain.Fiscal
{
    public class TributoTipoMov : PDV.Domain.Fiscal.TributoTipoMov
    {
    }
}
