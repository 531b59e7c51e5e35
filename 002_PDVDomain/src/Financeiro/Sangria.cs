using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace PDV.Domain.Financeiro
{
    /// <summary>
    /// Same fields as Suprimento; only the table name tells a withdrawal from a top-up.
    /// </summary>
    [Table("sangria")]
    public class Sangria : SangriaSuprimento
    {
    }

    /// <summary>
    /// Shared base for withdrawals and top-ups. It inherits sync status so each row can be sent to
    /// the back office after it is created.
    /// </summary>
    public class SangriaSuprimento : Core.ModeloSincronizacaoPDV
    {
        public string MovimentoId { get; set; }

        public string EmpresaId { get; set; }

        /// <summary>
        /// Operador que criu a sagria
        /// </summary>
        public string OperadorId { get; set; }
        /// <summary>
        /// The operator name is copied next to the id, so it still shows if the operator record
        /// changes.
        /// </summary>
        public string OperadorNome { get; set; }

        /// <summary>
        /// Data da sangria para controle do supervidor que faz auditoria sa sanfria
        /// </summary>
        public DateTime Data { get; set; }

        /// <summary>
        /// Horario da sangria para controle do supervidor que faz auditoria sa sanfria
        /// </summary>
        public string Hora { get; set; }

        /// <summary>
        /// sanfria para controle do supervidor que faz auditoria sa sanfria
        /// </summary>
        public decimal Valor { get; set; }

        /// <summary>
        /// Campo de texto livre onta operdadow coluca o maotivo da sangria
        /// </summary>
        public string Historico { get; set; }

        [NotMapped]
        public bool ItemPendenteSincronizado { get; set; }

        public override string ToString()
        {
            // The amount is formatted with the current culture after a literal "R$", for example
            // "Troco - R$50.00 - ...".
            return $"{Historico} - R${Valor} - {Data} {Hora}";
        }
    }
}
