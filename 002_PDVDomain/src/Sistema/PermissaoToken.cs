/*
 * Permission token record that syncs via ModeloSincronizacaoPDV, storing what was requested, why,
 * when, and the requesting and authorizing user ids.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using PDV.Domain.Interfaces;
using PDV.Domain.Enum;
using PDV.Domain.Core;

namespace PDV.Domain.Sistema
{
    public class PermissaoToken : ModeloSincronizacaoPDV, IModeloSincronizacaoPDV
    {
        public string Tipo { get; set; }
        public string Objeto { get; set; }
        public string TipoPermissao { get; set; }        
        public string Complemento { get; set; }        
        public string Motivo { get; set; }
        public DateTime Data { get; set; }
        public string Hora { get; set; }
        public string UsuarioSolicitanteId { get; set; }
        public string UsuarioAutorizacaoId { get; set; }
        public int SincronizacaoTentativas { get; set; }

        /// <summary>
        /// Runtime-only flag, excluded from persistence by NotMapped.
        /// </summary>
        [NotMapped]
        public bool ItemPendenteSincronizado { get; set; }
        /// <summary>
        /// The label joins Tipo, Objeto, the culture's short date and Hora with dashes; null
        /// strings join as empty.
        /// </summary>
        public override string ToString()
        {
            return "Permissão Token - " + Tipo + " - " + Objeto + " - " + Data.ToShortDateString() + " " + Hora;
        }
    }
}
