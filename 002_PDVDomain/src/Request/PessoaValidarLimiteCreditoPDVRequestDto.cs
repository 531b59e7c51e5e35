/*
 * Carries a person code, an amount to use and a list of Guid tokens for a credit-limit check; the
 * list stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace PDV.Domain.Request
{
    public class PessoaValidarLimiteCreditoPDVRequestDto
    {
        public string PessoaCodigoGeral { get; set; }
        public decimal ValorUtilizar { get; set; }
        public List<Guid> Tokens { get; set; }
    }
}
