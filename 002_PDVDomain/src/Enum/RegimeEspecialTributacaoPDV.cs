/*
 * Lists special taxation regimes, each with an upper-case Display label for selection lists.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum;
public enum RegimeEspecialTributacaoPDV
{
    /// <summary>
    /// Stored values start at 1 while label codes start at 00, so each label code is the value
    /// minus one. For example, SimplesNacional = 10 shows "09".
    /// </summary>
    [Display(Name = "00 - NENHUM")]
    Nenhum = 1,

    [Display(Name = "01 - MICROEMPRESA MUNICIPAL")]
    MicroempresaMunicipal = 2,

    [Display(Name = "02 - ESTIMATIVA")]
    Estimativa = 3,

    [Display(Name = "03 - SOCIEDADE DE PROFISSIONAIS")]
    SociedadeProfissionais = 4,

    [Display(Name = "04 - COOPERATIVA")]
    Cooperativa = 5,

    [Display(Name = "05 - MICROEMPRESÁRIO INDIVIDUAL (MEI)")]
    MEI = 6,

    [Display(Name = "06 - MICROEMPRESÁRIO E EMPRESA DE PEQUENO PORTE (MEEPP)")]
    MEEPP = 7,

    [Display(Name = "07 - LUCRO REAL")]
    LucroReal = 8,

    [Display(Name = "08 - LUCRO PRESUMIDO")]
    LucroPresumido = 9,

    [Display(Name = "09 - SIMPLES NACIONAL")]
    SimplesNacional = 10
}
