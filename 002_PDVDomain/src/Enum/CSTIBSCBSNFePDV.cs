/*
 * Enumerates the IBS/CBS tax situation codes for NFe, each with a Display name pairing the
 * three-digit code with its description. The enum values run in sequence and are not the codes
 * themselves: Nenhum is 1, so Cst000 is 2 and Cst830 is 20.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum
{
    public enum CSTIBSCBSNFePDV
    {
        /// <summary>
        /// No member is 0, so an unset default value matches none of the names.
        /// </summary>
        [Display(Name = "Não informado")]
        Nenhum = 1,

        /// <summary>
        /// Values from here on are implicit, so inserting or reordering a member shifts every later
        /// stored number.
        /// </summary>
        [Display(Name = "000 - Tributação integral")]
        Cst000,

        [Display(Name = "010 - Tributação com alíquotas uniformes")]
        Cst010,

        [Display(Name = "011 - Tributação com alíquotas uniformes reduzidas")]
        Cst011,

        [Display(Name = "200 - Alíquota reduzida")]
        Cst200,

        [Display(Name = "210 - Redução de alíquota com redutor de base de cálculo")]
        Cst210,

        [Display(Name = "220 - Alíquota fixa")]
        Cst220,

        [Display(Name = "221 - Alíquota fixa rateada")]
        Cst221,

        [Display(Name = "222 - Redução de Base de Cálculo")]
        Cst222,

        [Display(Name = "400 - Isenção")]
        Cst400,

        [Display(Name = "410 - Imunidade e não incidência")]
        Cst410,

        [Display(Name = "510 - Diferimento")]
        Cst510,

        [Display(Name = "515 - Diferimento com redução de alíquota")]
        Cst515,

        [Display(Name = "550 - Suspensão")]
        Cst550,

        [Display(Name = "620 - Tributação Monofásica")]
        Cst620,

        [Display(Name = "800 - Transferência de crédito")]
        Cst800,

        [Display(Name = "810 - Ajustes")]
        Cst810,

        [Display(Name = "811 - Ajustes")]
        Cst811,

        [Display(Name = "820 - Tributação em declaração de regime específico")]
        Cst820,

        [Display(Name = "830 - Exclusão da Base de Cálculo")]
        Cst830
    }
}
