/*
 * Empty subclass exposing the financial SangriaSuprimento under the data layer namespace.
 */
namespace PDV.Data.Domain
{
    public class SangriaSuprimento : PDV.Domain.Financeiro.SangriaSuprimento
    {
    }
}
