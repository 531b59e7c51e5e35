/*
 * Ways a product is identified at sale, zero meaning none.
 */
using System;

namespace PDV.Domain.Enum
{
    public enum ProdutoIdentificacaoTipo
    {
        Nenhum = 0,
        CodigoBarra = 1,
        CodigoReferencia = 2,
        EtiquetaBalanca = 3,
        Id = 4
    }
}
