/*
 * Contract for records that sync, tracking state, last error, retry count and string Id.
 */
using PDV.Domain.Enum;

namespace PDV.Domain.Interfaces
{
    public interface IModeloSincronizacaoPDV
    {
        SituacaoSincronizacaoPDV SincronizacaoSituacao { get;  set; }
        string SincronizacaoErro { get;  set; }
        int SincronizacaoTentativas { get; set; }
        string Id { get; set; }
    }
}
