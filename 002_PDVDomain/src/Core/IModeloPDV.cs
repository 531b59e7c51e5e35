using System.ComponentModel.DataAnnotations.Schema;

namespace PDV.Domain.Core
{
    /// <summary>
    /// Interface que serve de modelo para todos os objetos que serao persistidos no pdv
    /// </summary>
    public interface IModeloPDV
    {
        /// <summary>
        /// The only member shared by all persisted entities.
        /// </summary>
        string Id { get; set; }
    }
}
