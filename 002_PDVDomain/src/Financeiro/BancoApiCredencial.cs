/*
 * Maps one row of table banco_api_credencial, holding a company's bank API client id and protected
 * client secret, along with the target environment and an active flag.
 */
using PDV.Domain.Core;
using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Financeiro
{
    [Table("banco_api_credencial")]
    public class BancoApiCredencial : ModeloPDV
    {
        [Column("empresa_id")] public string EmpresaId { get; set; }
        [Column("banco")] public string Banco { get; set; }
        [Column("apelido")] public string Apelido { get; set; }
        [Column("client_id")] public string ClientId { get; set; }
        [Column("client_secret_protegido")] public string ClientSecretProtegido { get; set; }
        /// <summary>
        /// New instances default to Producao, not Sandbox, unless the environment is set
        /// explicitly.
        /// </summary>
        [Column("ambiente")] public BankingAmbientePDV Ambiente { get; set; } = BankingAmbientePDV.Producao;
        [Column("ativo")] public bool Ativo { get; set; } = true;
    }
}
