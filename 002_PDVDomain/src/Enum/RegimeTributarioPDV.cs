/*
 * Lists tax regimes; unlike the other labelled enums here, each label code equals its stored
 * value, 1 to 3.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum;
public enum RegimeTributarioPDV
{
    [Display(Name = "1 - SIMPLES NACIONAL")]
    SimplesNacional = 1,

    [Display(Name = "2 - SIMPLES NACIONAL - EXCESSO DE SUBLIMITE DE RECEITA BRUTA")]
    SimplesNacionalExcessoSublimite = 2,

    [Display(Name = "3 - REGIME NORMAL")]
    RegimeNormal = 3
}
