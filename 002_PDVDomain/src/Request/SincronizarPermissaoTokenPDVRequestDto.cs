/*
 * Request body wrapping the single PermissaoToken sent for synchronization.
 */
using PDV.Domain.Sistema;

namespace PDV.Domain.Request
{
    public class SincronizarPermissaoTokenPDVRequestDto
    {
        public PermissaoToken PermissaoToken { get; set; }
    }
}
