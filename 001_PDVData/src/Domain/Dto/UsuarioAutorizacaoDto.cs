
/*
 * Plain data object holding an id, a description and a user id.
 */
namespace PDV.Data.Domain.Dto
{
    public class UsuarioAutorizacaoDto
    {
        public string Id { get; set; }
        public string Descricao { get; set; }
        public string UsuarioId { get; set; }
    }
}
