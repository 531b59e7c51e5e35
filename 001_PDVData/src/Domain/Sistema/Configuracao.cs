/*
 * Empty subclass of the domain Configuracao, adding no members or attributes.
 */
using PDV.Data.Attributes;

namespace PDV.Data.Domain.Sistema
{
    public class Configuracao : PDV.Domain.Sistema.Configuracao
    {

    }
}
