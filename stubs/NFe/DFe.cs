// Stand-in for the NF-e library: flags, states and certificate settings shared by the fiscal documents.
namespace DFe.Classes.Flags
{
    public enum TipoAmbiente { Producao = 1, Homologacao = 2 }

    public enum ModeloDocumento { NFe = 55, NFCe = 65 }

    public enum VersaoServico { Versao100, Versao400 }
}

namespace DFe.Classes.Entidades
{
    /// <summary>Unidades federativas; o valor é o código IBGE (cUF).</summary>
    public enum Estado
    {
        RO = 11, AC = 12, AM = 13, RR = 14, PA = 15, AP = 16, TO = 17, MA = 21, PI = 22, CE = 23, RN = 24,
        PB = 25, PE = 26, AL = 27, SE = 28, BA = 29, MG = 31, ES = 32, RJ = 33, SP = 35, PR = 41, SC = 42,
        RS = 43, MS = 50, MT = 51, GO = 52, DF = 53
    }
}

namespace DFe.Utils
{
    public enum TipoCertificado { A1ByteArray }

    /// <summary>Certificado A1: o arquivo PFX em bytes e a sua senha.</summary>
    public class ConfiguracaoCertificado
    {
        public TipoCertificado TipoCertificado { get; set; }
        public byte[] ArrayBytesArquivo { get; set; }
        public string Senha { get; set; }
    }
}
