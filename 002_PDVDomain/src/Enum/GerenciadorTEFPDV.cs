/*
 * Lists the TEF managers the PDV supports, with zero meaning none.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum GerenciadorTEFPDV
    {
        Nenhum = 0,
        Paygo = 1
    }
}
