using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Fiscal
{
    /// <summary>
    /// Has no Table attribute, unlike its sibling entities, so the table name comes from whatever
    /// mapping the persistence layer applies by default.
    /// </summary>
    public class SerieFiscal : Core.ModeloPDV
    {
        [Column("modelo")]
        public string Modelo { get; set; }

        /// <summary>
        /// A serie fiscal que sera passada para o PAF
        /// </summary>
        [Column("serie")]
        public string Serie { get; set; }

        /// <summary>
        /// O numero inical da nota sera passada para o PAF
        /// </summary>
        [Column("numero_inicial")]
        public string NumeroInicial { get; set; }

        [Column("empresa_id")]
        public string EmpresaId { get; set; }
    }
}
