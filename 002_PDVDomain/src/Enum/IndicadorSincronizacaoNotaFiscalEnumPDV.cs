/*
 * Sync or async choice for fiscal notes; the Display attributes give the accented Portuguese
 * labels.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum
{
    public enum IndicadorSincronizacaoNotaFiscalEnumPDV
    {
        [Display(Name = "Síncrono")]
        Sincrono = 0,

        [Display(Name = "Assíncrono")]
        Assincrono = 1
    }
}
