/*
 * Empty subclass of the domain RegraFiscal, adding no members of its own.
 */
namespace PDV.Data.Domain.Fiscal
{
    public class RegraFiscal : PDV.Domain.Fiscal.RegraFiscal
    {
    }
}
