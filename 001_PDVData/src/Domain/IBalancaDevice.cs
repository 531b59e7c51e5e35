/*
 * Contract for a device that returns one decimal reading per LerPeso call.
 */
namespace PDV.Data.Domain
{
    public interface IBalancaDevice
    {
        decimal LerPeso();
    }
}
