/*
 * Printing behaviour options; the default 0 is SemImpressao.
 */
namespace PDV.Domain.Enum;
public enum TipoImpressaoPDV
{
    SemImpressao = 0,
    Direta = 1,
    AparecerEscolha = 2,
    ExibirTela = 3
}
