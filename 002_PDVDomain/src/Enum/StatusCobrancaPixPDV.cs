/*
 * Pix charge statuses start at 1, so a default zero value matches no named member.
 */
namespace PDV.Domain.Enum
{
    public enum StatusCobrancaPixPDV
    {
        Pendente = 1,
        Pago = 2,
        Expirado = 3,
        Cancelado = 4,
        Erro = 5
    }
}
