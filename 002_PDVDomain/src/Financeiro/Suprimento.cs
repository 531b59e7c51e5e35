/*
 * Maps table suprimento; all of its fields come from SangriaSuprimento, which Sangria also uses.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("suprimento")]
    public class Suprimento : SangriaSuprimento
    {
    }
}
