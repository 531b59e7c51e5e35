/*
 * Scale capture kind: none, by value or by weight, numbered 0 to 2.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum BalancaTipoCapturaPDV
    {
        Nenhum = 0,
        Valor = 1,
        Peso = 2
    }
}
