/*
 * Holds a Movimento together with the Suprimento exposed as TransferenciaAbertura.
 */
using PDV.Domain.Financeiro;

namespace PDV.Data.Domain.Dto
{
    public class AbrirMovimentoResultDto
    {
        public Movimento Movimento { get; set; }

        public Suprimento TransferenciaAbertura { get; set; }
    }
}
