/*
 * Where a local certificate is read from, a repository or a file, with Display labels.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Domain.Enum;
public enum TipoCertificadoLocalPDV
{
    [Display(Name ="Repositório")]
    Repositorio = 1,

    [Display(Name = "Arquivo")]
    Arquivo = 2
}
