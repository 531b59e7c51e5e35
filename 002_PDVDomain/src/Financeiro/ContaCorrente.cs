/*
 * Maps table conta_corrente, holding an account description, its Pix key and the id of the bank
 * API credential it uses, stored as a string.
 */
using PDV.Domain.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("conta_corrente")]
    public class ContaCorrente : ModeloPDV
    {
        [Column("descricao")] public string Descricao { get; set; }
        [Column("chave_pix")] public string ChavePix { get; set; }
        [Column("banco_api_credencial_id")] public string BancoApiCredencialId { get; set; }
    }
}
