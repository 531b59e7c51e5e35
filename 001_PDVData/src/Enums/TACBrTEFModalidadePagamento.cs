/*
 * Enumerates payment modalities, with tefmpNaoDefinido as value zero and so the default.
 */
namespace PDV.Data.Enums
{
    public enum TACBrTEFModalidadePagamento
    {
        tefmpNaoDefinido,
        tefmpCartao,
        tefmpDinheiro,
        tefmpCheque,
        tefmpCarteiraVirtual,
    }
}
