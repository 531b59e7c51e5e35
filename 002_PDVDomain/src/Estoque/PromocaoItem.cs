using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace PDV.Domain.Estoque
{
    /// <summary>
    /// Promotional price for one product inside a parent promotion.
    /// </summary>
    [Table("promocao_item")]
    public class PromocaoItem : Core.ModeloPDV
    {

        /// <summary>
        /// Nullable dates mean a promotion may have no fixed date range.
        /// </summary>
        [Column("descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Data de ínicio do período da promoção
        /// substituida pelo consceito do backoffice que tem dias da semana diaE1ato√πcao atrelado ao produto
        /// </summary>
        [Column("data_inicial")]
        public DateTime? DataInicial { get; set; }

        /// <summary>
        /// Data do fim do período da promoção
        /// substituida pelo consceito do backoffice que tem dias da semana diaE1ato√πcao atrelado ao produto
        /// </summary>
        [Column("data_final")]
        public DateTime? DataFinal { get; set; }

        /// <summary>
        /// Days of the week are stored as a single string; the code that reads it must follow the
        /// back-office format.
        /// </summary>
        [Column("dias_promocao")]
        public string DiasPromocao { get; set; }

        /// <summary>
        /// campos que define a prioridade que tupo de prpmção tera para ser aplicado     
        /// </summary>
        [Column("prioridade")]
        public int Prioridade { get; set; }

        /// <summary>
        /// Campo conmtrole de recusrso que existe no backoffice de deiminuir o esforço no periodo
        /// que queremos que a promoção seja aplicadao 
        /// </summary>
        [Column("tipo_periodo")]
        public TipoPeriodoPromocaoPDV TipoPeriodo { get; set; }

        /// <summary>
        /// campo da promção pai vem no sincronizar atraves de joins no backoffice
        /// </summary>
        [Column("promocao_id")]
        public string PromocaoId { get; set; }

        /// <summary>
        /// campo do produto
        /// </summary>
        [Column("produto_id")]
        public string ProdutoId { get; set; }

        /// <summary>
        /// O preço do produto q eu escolho no payloyd quand eu monto o arquivo que
        /// sera recebido no PDV qie tem as promoções
        /// </summary>
        [Column("valor_venda")]
        public decimal ValorVenda { get; set; }

        [Column("hora_inicial")]
        public TimeSpan? HoraInicial { get; set; }

        [Column("hora_final")]
        public TimeSpan? HoraFinal { get; set; }

    }
}
