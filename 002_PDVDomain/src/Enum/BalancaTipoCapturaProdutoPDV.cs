/*
 * Type of Produto.BalancaTipoCaptura: none, label, automatic capture or both.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum BalancaTipoCapturaProdutoPDV
    {
        Nenhum = 0,
        Etiqueta = 1,
        CapturaAutomatica = 2,
        Ambos = 3
    }
}
