/*
 * Describes a PDV terminal; ToString shows Id and Descricao, so Id 3 with Descricao Caixa gives #3
 * - Caixa.
 */
namespace PDV.Data.Domain.Dto
{
    public class PDVTerminalDto
    {
        public int Id { get; set; }

        public string Descricao { get; set; }

        public string CodigoGeral { get; set; }

        public int NumeroPDV { get; set; }

        public bool PermitirOrcamento { get; set; }

        public override string ToString() => $"#{Id} - {Descricao}";
    }
}
