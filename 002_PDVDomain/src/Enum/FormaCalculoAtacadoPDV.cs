using System;

namespace PDV.Domain.Enum
{
    /// <summary>
    /// Esse enum e usado no backoffice para definir a forma do calculo de qunatidade
    /// do atacado
    /// </summary>
    public enum FormaCalculoAtacadoPDV
    {
        /// <summary>
        /// The numbers are shared with the back office, so they must not be changed.
        /// </summary>
        PorProduto = 0,
        ProdutoVenda = 1
    }
}
