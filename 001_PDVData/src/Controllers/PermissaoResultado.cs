/*
 * Plain data holder pairing a granted flag with the authorizing user group and its id.
 */
using PDV.Domain.Sistema;
using PDV.Domain.Result;

namespace PDV.Data.Controllers
{
    public class PermissaoResultado
    {
        public bool PermissaoConcedida { get; set; }
        public GrupoUsuario UsuarioAutorizador { get; set; }
        public string UsuarioAutorizadorId { get; set; }
    }
}
