/*
 * Data-layer subclass of the fiscal domain ClassificacaoTributaria, adding no members of its own.
 */
namespace PDV.Data.Domain.Fiscal
{
    public class ClassificacaoTributaria : PDV.Domain.Fiscal.ClassificacaoTributaria
    {
    }
}
