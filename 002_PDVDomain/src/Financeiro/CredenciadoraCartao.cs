/*
 * Maps table credenciadora_cartao, holding a card acquirer's description and CNPJ as plain
 * strings.
 */
using PDV.Domain.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("credenciadora_cartao")]
    public class CredenciadoraCartao : ModeloPDV
    {
        [Column("descricao")] public string Descricao { get; set; }
        [Column("cnpj")] public string Cnpj { get; set; }
    }
}
