/*
 * Lists the scale libraries the PDV can use, OpenAC being zero.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum BibliotecaBalancaPDV
    {
        OpenAC = 0,
        SharpBal = 1
    }
}
