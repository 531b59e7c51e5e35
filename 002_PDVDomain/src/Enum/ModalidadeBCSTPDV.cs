/*
 * Lists the seven ST calculation modes, each with a Display label for selection lists.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum;
public enum ModalidadeBCSTPDV
{
    /// <summary>
    /// The label code runs one below the stored value, so 1 shows "0" and 7 shows "6". The default
    /// 0 names no member.
    /// </summary>
    [Display(Name = "0 - Preço tabelado ou máximo sugerido")]
    PrecoTabelado = 1,

    [Display(Name = "1 - Lista negativa (valor)")]
    ListaNegativa = 2,

    [Display(Name = "2 - Lista positiva (valor)")]
    ListaPositiva = 3,

    [Display(Name = "3 - Lista neutra (valor)")]
    ListaNeutra = 4,

    [Display(Name = "4 - Margem Valor Agregado (%)")]
    MargemValorAgregado = 5,

    [Display(Name = "5 - Pauta (valor)")]
    Pauta = 6,

    [Display(Name = "6 - Valor da operação")]
    ValorOperacao = 7
}
