/*
 * Processing states of an NFe record; values start at 1, so the default 0 matches no member.
 */
namespace PDV.Domain.Enum;
public enum SituacaoNFePDV
{
    Aberto = 1,
    Contingencia = 2,
    Autorizado = 3,
    Processando = 4,
    Cancelado = 5,
    Erro = 6,
    Denegado = 7
}
