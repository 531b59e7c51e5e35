/*
 * Alignment options for a scale product code: none, left or right.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum BalancaAlinhamentoCodigoProdutoPDV
    {
        Nenhum = 0,
        Esquerda = 1,
        Direita = 2
    }
}
