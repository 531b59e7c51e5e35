/*
 * Data-layer subclass of the domain Estado, adding no members of its own.
 */
using PDV.Domain.Sistema;

namespace PDV.Data.Domain
{
    public class Estado : PDV.Domain.Sistema.Estado
    {
    }
}
