/*
 * Person row in table pessoa: company name, trade name, a CNPJ or CPF, an IE or RG, address
 * fields, a city id, a country code, an internal code and a person type.
 */
using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Pessoas
{
    [Table("pessoa")]
    public class Pessoa : Core.ModeloPDV
    {
        [Column("razao_social")]
        public string RazaoSocial { get; set; }

        [Column("nome_fantasia")]
        public string NomeFantasia { get; set; }

        /// <summary>
        /// A single column holds either a CNPJ or a CPF, and TipoPessoa sits beside it on the same
        /// row.
        /// </summary>
        [Column("cnpj_cpf")]
        public string CnpjCpf { get; set; }

        [Column("ie_rg")]
        public string IeRg { get; set; }

        [Column("logradouro")]
        public string Logradouro { get; set; }

        [Column("numero")]
        public string Numero { get; set; }

        [Column("complemento")]
        public string Complemento { get; set; }

        [Column("bairro")]
        public string Bairro { get; set; }

        [Column("cep")]
        public string CEP { get; set; }

        [Column("uf")]
        public string UF { get; set; }

        /// <summary>
        /// The city is kept as an id, while UF is kept as plain text.
        /// </summary>
        [Column("cidade_id")]
        public string CidadeId { get; set; }

        [Column("codigo_pais")]
        public string CodigoPais { get; set; }

        [Column("codigo_interno")]
        public int CodigoInterno { get; set; }

        [Column("tipo_pessoa")]
        public TipoPessoaPDV TipoPessoa { get; set; }

    }
}
