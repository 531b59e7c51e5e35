using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace PDV.Domain.Fiscal
{
    /// <summary>
    /// Has no Table attribute and does not derive from ModeloPDV, so it carries no Id column.
    /// </summary>
    public class NCM
    {
        /// <summary>
        /// Código
        /// </summary>
        [Column("codigo")]
        public string Codigo { get; set; }

        /// <summary>
        /// Exceção TIPI
        /// </summary>
        [Column("ex")]
        public string Ex { get; set; }

        /// <summary>
        /// Tipo
        /// </summary>
        [Column("tipo")]
        public string Tipo { get; set; }

        /// <summary>
        /// Descrição
        /// </summary>
        [Column("descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Alíquota Imposto Federal
        /// </summary>
        [Column("imp_federal")]
        public decimal ImpFederal { get; set; }

        /// <summary>
        /// Alíquota Imposto Importado
        /// </summary>
        [Column("imp_importado")]
        public decimal ImpImportado { get; set; }

        /// <summary>
        /// Alíquota Imposto Estadual
        /// </summary>
        [Column("imp_estadual")]
        public decimal ImpEstadual { get; set; }

        /// <summary>
        /// Alíquota Imposto Municipal
        /// </summary>
        [Column("imp_municipal")]
        public decimal ImpMunicipal { get; set; }

        /// <summary>
        /// Data Inicial de Vigência
        /// </summary>
        [Column("dt_inicial")]
        public DateTime? DataInicial { get; set; }

        /// <summary>
        /// Data Final de Vigência
        /// </summary>
        [Column("dt_final")]
        public DateTime? DataFinal { get; set; }

        /// <summary>
        /// Chave
        /// </summary>
        [Column("chave")]
        public string Chave { get; set; }

        /// <summary>
        /// Versão
        /// </summary>
        [Column("versao")]
        public string Versao { get; set; }
    }
}
