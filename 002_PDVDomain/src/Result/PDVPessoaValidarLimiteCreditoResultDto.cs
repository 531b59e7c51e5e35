/*
 * Answer to a credit-limit check: a Liberado flag, false unless set, plus an observation text.
 */
namespace PDV.Domain.Result
{
    public class PDVPessoaValidarLimiteCreditoResultDto
    {
        public string Observacao { get; set; }

        public bool Liberado { get; set; }
    }
}
