/*
 * Product search modes, each with a short Display name; BuscaPadrao, value zero, is the default.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum
{
    public enum TipoPesquisaProdutoPDV
    {
        [Display(Name = "Padrão")]
        BuscaPadrao = 0,

        [Display(Name = "Inicial")]
        BuscaInicial = 1,

        [Display(Name = "Completa")]
        BuscaCompleta = 2,
    }
}
