using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Core
{
    /// <summary>
    /// Classe que serve de modelo para todos os objetos que serao persistidos no pdv
    /// </summary>
    public class ModeloPDV : IModeloPDV
    {
        /// <summary>
        /// Every entity uses a string Id mapped to column "id".
        /// </summary>
        [Column("id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Classe que serve de modelo para todos os objetos que serao persistidos no pdv 
    /// adicionando o campo de sincronizacao pois sera usada nos objetos que serao criados e persistidos na leitura
    /// para serem sincornizados posteriormente
    /// </summary>
    public class ModeloSincronizacaoPDV : ModeloPDV
    {
        /// <summary>
        /// Not mapped by attribute, so it follows the persistence layer's default naming. This
        /// holds the sync status of rows created at the terminal.
        /// </summary>
        public Enum.SituacaoSincronizacaoPDV SincronizacaoSituacao { get; set; }
        public string SincronizacaoErro { get; set; }
    }
}
