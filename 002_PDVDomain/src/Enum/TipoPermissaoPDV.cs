/*
 * Permission action kinds; the default 0 is Alterar, not a "no permission" value.
 */
namespace PDV.Domain.Enum;
public enum TipoPermissaoPDV
{
    Alterar = 0,
    Incluir = 1,
    Excluir = 2,
    Liberar = 3,
    Confirmar = 4
}
