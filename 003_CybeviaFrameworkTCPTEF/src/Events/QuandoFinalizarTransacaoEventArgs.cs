/*
 * Carries a TEF response, a Status string that defaults to empty, and an OpId.
 */
using Cybevia.Framework.TCP.TEF.Data;

namespace Cybevia.Framework.TCP.TEF.Events
{
    public class QuandoFinalizarTransacaoEventArgs
    {
        public TefACBrTEFResp RespostaTEF { get; set; }

        public string Status { get; set; } = string.Empty;

        public string OpId { get; set; }
    }
}
