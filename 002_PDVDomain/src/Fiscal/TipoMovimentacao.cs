/*
 * Movement type row in tipo_movimentacao with a description, a fiscal message id, an NF-e nature
 * of operation and an internal code; TributoTipoMov links it to tributes.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    [Table("tipo_movimentacao")]
    public class TipoMovimentacao : Core.ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("mensagem_fiscal_id")]
        public string MensagemFiscalId { get; set; }

        [Column("nfe_natureza_operacao")]
        public string NFeNaturezaOperacao { get; set; }

        [Column("codigo_interno")]
        public string CodigoInterno { get; set; }
    }
}
