/*
 * Plain data holder for a company: a numeric Id, a general code, trade and legal names, and the
 * CnpjCpf, IeRg and municipal registration strings.
 */
namespace PDV.Data.Domain.Dto
{
    public class EmpresaDto
    {
        public int Id { get; set; }
        public string CodigoGeral { get; set; }
        public string NomeFantasia { get; set; }
        public string RazaoSocial { get; set; }
        public string CnpjCpf { get; set; }
        public string IeRg { get; set; }
        public string InscricaoMunicipal { get; set; }
    }
}
