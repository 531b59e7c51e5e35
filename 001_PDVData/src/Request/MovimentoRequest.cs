using System;
using System.Collections.Generic;
using PDV.Data.Enums;
using PDV.Domain.Enum;

namespace PDV.Data.Request
{
    public class VerificarMovimentoAbertoRequest
    {
        public string ContaCorrenteId { get; set; }
        public string EmpresaId { get; set; }
        public DateTime DataMovimento { get; set; }
        public string OperadorId { get; set; }
    }

    public class AbrirMovimentoRequest
    {
        public string ContaCorrenteId { get; set; }
        public string EmpresaId { get; set; }
        public DateTime DataMovimento { get; set; }
        public string OperadorId { get; set; }
        public string OperadorNome { get; set; }
        public decimal ValorAbertura { get; set; }
    }

    public class GetAllMovimentoRequest
    {
        public SituacaoMovimento? Situacao { get; set; }
        public string OperadorId { get; set; }
        public List<SituacaoSincronizacaoPDV> SituacaoSincronizacao { get; set; } = new List<SituacaoSincronizacaoPDV>();
    }
}
