/*
 * Wraps a single SangriaSuprimento as the body of a sync request.
 */
using PDV.Domain.Financeiro;

namespace PDV.Domain.Request
{
    public class SincronizarSangriaSuprimentoPDVRequestDto
    {
        public SangriaSuprimento Transferencia { get; set; }
    }
}
