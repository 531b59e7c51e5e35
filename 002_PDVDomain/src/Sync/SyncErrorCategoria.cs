/*
 * Error categories for sync failures. Callers compare them by their ToString names, so renaming a
 * member changes the stored text.
 */
namespace PDV.Domain.Sync
{
    public enum SyncErrorCategoria
    {
        Comunicacao,
        Validacao,
        RegraNegocio,
        Fiscal,
        Financeiro,
        Estoque,
        Autenticacao,
        Permissao,
        BancoDados,
        Timeout,
        Infraestrutura,
        Duplicidade,
        OrdemDependencia,
        CadastroAusente
    }
}
