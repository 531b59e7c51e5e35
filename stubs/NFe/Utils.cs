// Stand-in for the NF-e library: settings, XML writing in layout order, access key, signature, validation and QR code.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using DFe.Utils;
using NFe.Classes;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Servicos.Tipos;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Utils
{
    public class ConfiguracaoServico
    {
        public TipoAmbiente tpAmb { get; set; }
        public Estado cUF { get; set; }
        public TipoEmissao tpEmis { get; set; }
        public ModeloDocumento ModeloDocumento { get; set; }
        public VersaoServico VersaoNFeAutorizacao { get; set; }
        public VersaoServico VersaoLayout { get; set; }
        public VersaoServico VersaoNFeDistribuicaoDFe { get; set; }
        public VersaoServico VersaoRecepcaoEventoManifestacaoDestinatario { get; set; }
        public VersaoServico VersaoNfeDownloadNF { get; set; }
        public bool DefineVersaoServicosAutomaticamente { get; set; }
        /// <summary>Pasta dos XSD; sem arquivos nela, Valida não valida.</summary>
        public string DiretorioSchemas { get; set; }
        public int TimeOut { get; set; }
        public ConfiguracaoCertificado Certificado { get; set; }
        public bool SalvarXmlServicos { get; set; }
        public string DiretorioSalvarXml { get; set; }
    }

    public static class Conversao
    {
        public static string VersaoServicoParaString(VersaoServico versao) => versao == VersaoServico.Versao100 ? "1.00" : "4.00";
    }

    /// <summary>Enum escrito como código numérico com zeros à esquerda (CST "00", tPag "01").</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    internal sealed class DigitosAttribute(int digitos) : Attribute
    {
        public int Digitos { get; } = digitos;
    }

    /// <summary>
    /// Escreve o modelo como XML do leiaute: propriedades na ordem em que são declaradas, nulos e
    /// textos vazios fora, decimais em cultura invariante, enums pelo código.
    /// </summary>
    internal static class XmlNFe
    {
        public const string Ns = "http://www.portalfiscal.inf.br/nfe";

        public static string Texto(string nome, object obj) => Elemento(nome, obj).ToString(SaveOptions.DisableFormatting);

        public static XElement Elemento(string nome, object obj)
        {
            var el = new XElement(XName.Get(nome, Ns));
            foreach (var p in obj.GetType().GetProperties().OrderBy(p => p.MetadataToken))
            {
                var v = p.GetValue(obj);
                if (v == null || v as string == "")
                    continue;
                if (p.IsDefined(typeof(XmlAttributeAttribute)))
                    el.SetAttributeValue(p.Name, Valor(p, v));
                else if (v is XmlElement xml)
                    el.Add(XElement.Parse(xml.OuterXml));
                else if (v is IList lista)
                    foreach (var item in lista) Adicionar(el, p, item);
                else
                    Adicionar(el, p, v);
            }
            return el;
        }

        private static void Adicionar(XElement el, PropertyInfo p, object v)
        {
            var tipo = v.GetType();
            if (tipo == typeof(string) || tipo.IsValueType)
                el.Add(new XElement(XName.Get(p.Name, Ns), Valor(p, v)));
            else
                // Grupos de tipo abstrato (ICMS00, PISAliq, comb) levam o nome da classe.
                el.Add(Elemento(tipo.BaseType.IsAbstract ? tipo.Name : p.Name, v));
        }

        private static string Valor(PropertyInfo p, object v)
        {
            switch (v)
            {
                case decimal d: return d.ToString("0.00########", CultureInfo.InvariantCulture);
                case DateTime dt: return dt.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
                case Enum e when p.GetCustomAttribute<XmlElementAttribute>()?.DataType == "string": return e.ToString();
                case Enum e:
                    var digitos = e.GetType().GetCustomAttribute<DigitosAttribute>()?.Digitos ?? 1;
                    return Convert.ToInt32(e).ToString(new string('0', digitos));
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Chave de acesso de 44 dígitos: cUF, AAMM, CNPJ/CPF, modelo, série, número, tpEmis, cNF e DV módulo 11.</summary>
    internal static class ChaveAcesso
    {
        public static string Montar(string cUF, DateTimeOffset dhEmi, string cnpjCpf, string mod, string serie, string nNF, string tpEmis, string cNF)
        {
            var chave = cUF.PadLeft(2, '0') + dhEmi.ToString("yyMM") + (cnpjCpf ?? "").PadLeft(14, '0') + mod + serie.PadLeft(3, '0')
                        + nNF.PadLeft(9, '0') + tpEmis + (cNF ?? "").PadLeft(8, '0');
            return chave + Digito(chave);
        }

        public static int Digito(string chave)
        {
            int soma = 0, peso = 2;
            for (int i = chave.Length - 1; i >= 0; i--)
            {
                soma += (chave[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        public static bool Valida(string chave) =>
            chave.Length == 44 && chave.All(char.IsDigit) && Digito(chave.Substring(0, 43)) == chave[43] - '0';
    }
}

namespace NFe.Utils.Excecoes
{
    public class ComunicacaoException(ServicoNFe servico, string message) : Exception(message)
    {
        public ServicoNFe Servico { get; } = servico;
    }
}

namespace NFe.Utils.NFe
{
    public static class ExtNFe
    {
        public static string ObterXmlString(this NotaFiscal nfe) => XmlNFe.Texto("NFe", nfe);

        /// <summary>
        /// Calcula a chave (ide.cDV e infNFe.Id) e assina infNFe com o certificado A1; assinar de novo
        /// recalcula a chave e troca a assinatura.
        /// </summary>
        public static void Assina(this NotaFiscal nfe, ConfiguracaoServico cfg)
        {
            var ide = nfe.infNFe.ide;
            var chave = ChaveAcesso.Montar(((int)ide.cUF).ToString(), ide.dhEmi, nfe.infNFe.emit.CNPJ ?? nfe.infNFe.emit.CPF,
                ((int)ide.mod).ToString(), ide.serie.ToString(), ide.nNF.ToString(), ((int)ide.tpEmis).ToString(), ide.cNF);
            ide.cDV = chave[chave.Length - 1] - '0';
            nfe.infNFe.Id = "NFe" + chave;
            nfe.Signature = null;

            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(nfe.ObterXmlString());
            // The stub always loads the PFX from ArrayBytesArquivo and ignores TipoCertificado,
            // whereas the library can also take the certificate from the certificate store, from a
            // file or from an A3 device.
            using var cert = X509CertificateLoader.LoadPkcs12(cfg.Certificado.ArrayBytesArquivo, cfg.Certificado.Senha);
            var assinatura = new SignedXml(doc) { SigningKey = cert.GetRSAPrivateKey() };
            assinatura.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            assinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            var referencia = new Reference("#" + nfe.infNFe.Id) { DigestMethod = SignedXml.XmlDsigSHA1Url };
            referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referencia.AddTransform(new XmlDsigC14NTransform());
            assinatura.AddReference(referencia);
            assinatura.KeyInfo.AddClause(new KeyInfoX509Data(cert));
            assinatura.ComputeSignature();
            nfe.Signature = assinatura.GetXml();
        }

        /// <summary>Valida o XML com os XSD de DiretorioSchemas (nfe_v*.xsd, ou todos), quando há algum.</summary>
        public static void Valida(this NotaFiscal nfe, ConfiguracaoServico cfg)
        {
            if (string.IsNullOrEmpty(cfg.DiretorioSchemas) || !Directory.Exists(cfg.DiretorioSchemas))
                return;
            var arquivos = Directory.GetFiles(cfg.DiretorioSchemas, "nfe_v*.xsd");
            if (arquivos.Length == 0)
                arquivos = Directory.GetFiles(cfg.DiretorioSchemas, "*.xsd");
            if (arquivos.Length == 0)
                return;

            var schemas = new XmlSchemaSet { XmlResolver = new XmlUrlResolver() };
            foreach (var arquivo in arquivos)
                schemas.Add(null, arquivo);
            var erros = new StringBuilder();
            XDocument.Parse(nfe.ObterXmlString()).Validate(schemas, (s, e) => erros.AppendLine(e.Message));
            if (erros.Length > 0)
                throw new XmlSchemaValidationException("Erro na validação do XML da NF-e: " + erros.ToString().Trim());
        }
    }

    public static class ExtNfeProc
    {
        public static string ObterXmlString(this nfeProc proc) => XmlNFe.Texto("nfeProc", proc);
    }
}

namespace NFe.Utils.InformacoesSuplementares
{
    /// <summary>URLs da NFC-e, na forma $"https://www[.homologacao].nfce.fazenda.{uf}.gov.br/...".</summary>
    public static class ExtinfNFeSupl
    {
        private static string Url(NotaFiscal nfe, string servico)
        {
            var ide = nfe.infNFe.ide;
            var homologacao = ide.tpAmb == TipoAmbiente.Homologacao ? "homologacao." : "";
            return $"https://www.{homologacao}nfce.fazenda.{ide.cUF.ToString().ToLower()}.gov.br/{servico}";
        }

        /// <summary>
        /// versao is ignored, and the address comes from one pattern for every state, whereas the
        /// library looks up each state's published consultation and QR code addresses.
        /// </summary>
        public static string ObterUrlConsulta(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao) => Url(nfe, "consulta");

        /// <summary>QR code versão 2 (emissão on-line): chave|versão|tpAmb|id CSC|SHA-1 hex desses com o CSC.</summary>
        public static string ObterUrlQrCode(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao, string cIdToken, string csc)
        {
            // versao only fills its field and never changes the layout, whereas the library builds
            // a different string for version 1 and for contingency emission.
            var parametros = $"{nfe.infNFe.Id.Substring(3)}|{(int)versao}|{(int)nfe.infNFe.ide.tpAmb}|{int.Parse(cIdToken)}";
            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(parametros + csc)));
            return $"{Url(nfe, "qrcode")}?p={parametros}|{hash}";
        }
    }
}
