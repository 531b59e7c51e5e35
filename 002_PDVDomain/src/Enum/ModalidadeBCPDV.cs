/*
 * Lists calculation modes with Display labels for selection lists.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum;
public enum ModalidadeBCPDV
{
    /// <summary>
    /// Each label code is one below the stored value: 1 shows "0 - ..." and 4 shows "3 - ...".
    /// </summary>
    [Display(Name = "0 - Margem Valor Agregado")]
    MargemValorAgregado = 1,

    [Display(Name = "1 - Pauta (valor)")]
    Pauta = 2,

    [Display(Name = "2 - Preço Tabelado Máximo (valor)")]
    PrecoTabelado = 3,

    [Display(Name = "3 - Valor da Operação")]
    ValorOperacao = 4
}
