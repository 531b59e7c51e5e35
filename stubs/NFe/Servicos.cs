// Stand-in for the NF-e library's web service client, answering in process as a plain stand-in tax authority.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Tipos;
using NFe.Servicos.Retorno;
using NFe.Utils;
using NFe.Utils.NFe;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Classes.Servicos.Tipos
{
    /// <summary>indSinc do lote: 0 assíncrono, 1 síncrono.</summary>
    public enum IndicadorSincronizacao { Assincrono = 0, Sincrono = 1 }

    public enum ServicoNFe { NFeAutorizacao, NfeRetAutorizacao }
}

namespace NFe.Classes.Servicos.Recepcao
{
    public class infRec
    {
        public string nRec { get; set; }
        public int tMed { get; set; }
    }

    /// <summary>Retorno do envio do lote (104 com o protocolo, ou 103 com o recibo).</summary>
    public class retEnviNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public Estado cUF { get; set; }
        public DateTime dhRecbto { get; set; }
        public infRec infRec { get; set; }
        public protNFe protNFe { get; set; }
    }

    /// <summary>Retorno da consulta do recibo, com os protocolos do lote.</summary>
    public class retConsReciNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public string nRec { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public Estado cUF { get; set; }
        public DateTime dhRecbto { get; set; }
        public List<protNFe> protNFe { get; set; }
    }

    /// <summary>Consulta do recibo, como enviada.</summary>
    public class consReciNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string nRec { get; set; }
    }
}

namespace NFe.Servicos.Retorno
{
    public class RetornoNFeAutorizacao
    {
        public string EnvioStr { get; set; }
        public string RetornoStr { get; set; }
        public retEnviNFe Retorno { get; set; }
    }

    public class RetornoNFeRetAutorizacao
    {
        public string EnvioStr { get; set; }
        public string RetornoStr { get; set; }
        public retConsReciNFe Retorno { get; set; }
    }
}

namespace NFe.Servicos
{
    /// <summary>
    /// Autorização de NF-e/NFC-e. A autoridade fiscal não existe aqui: este serviço a faz em processo,
    /// lendo o XML enviado, conferindo a assinatura e a chave de acesso e devolvendo os protocolos.
    /// </summary>
    public class ServicosNFe(ConfiguracaoServico cfg)
    {
        private const string Versao = "4.00", VerAplic = "SUBSTITUTO-1.0";
        // Lote assíncrono: fica em processamento até tMed segundos depois de recebido.
        private static readonly ConcurrentDictionary<string, (DateTime Processado, List<protNFe> Protocolos)> Lotes = new ConcurrentDictionary<string, (DateTime, List<protNFe>)>();
        private const int TempoMedioSegundos = 1;
        private static long _sequencia;

        /// <summary>
        /// compactarMensagem is ignored here, so the lot is never compressed, whereas the library's
        /// client can send the lot gzip-compressed; nothing is sent out of the process either way.
        /// </summary>
        public RetornoNFeAutorizacao NFeAutorizacao(int idLote, IndicadorSincronizacao indSinc, List<NotaFiscal> nfes, bool compactarMensagem = false)
        {
            var envio = $"<enviNFe versao=\"{Versao}\" xmlns=\"{XmlNFe.Ns}\"><idLote>{idLote}</idLote><indSinc>{(int)indSinc}</indSinc>"
                        + string.Concat(nfes.Select(n => n.ObterXmlString())) + "</enviNFe>";

            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(envio);
            var protocolos = doc.GetElementsByTagName("NFe", XmlNFe.Ns).Cast<XmlElement>().Select(Protocolar).ToList();

            var ret = new retEnviNFe { versao = Versao, tpAmb = cfg.tpAmb, verAplic = VerAplic, cUF = cfg.cUF, dhRecbto = DateTime.Now };
            if (indSinc == IndicadorSincronizacao.Sincrono && protocolos.Count == 1)
            {
                (ret.cStat, ret.xMotivo, ret.protNFe) = (104, "Lote processado", protocolos[0]);
            }
            else
            {
                var nRec = $"{(int)cfg.cUF:00}{Interlocked.Increment(ref _sequencia):0000000000000}";
                // Receipts live only in the static Lotes dictionary, which every instance in the
                // process shares and which is lost when the process ends; the library's client
                // instead queries the tax authority, which keeps the lots.
                Lotes[nRec] = (ret.dhRecbto.AddSeconds(TempoMedioSegundos), protocolos);
                (ret.cStat, ret.xMotivo, ret.infRec) = (103, "Lote recebido com sucesso", new infRec { nRec = nRec, tMed = TempoMedioSegundos });
            }
            return new RetornoNFeAutorizacao { EnvioStr = envio, Retorno = ret, RetornoStr = XmlNFe.Texto("retEnviNFe", ret) };
        }

        /// <summary>
        /// The answer comes from Lotes alone, so a receipt not issued by this process gets 106,
        /// where the library's client would send consReciNFe to the tax authority.
        /// </summary>
        public RetornoNFeRetAutorizacao NFeRetAutorizacao(string recibo)
        {
            var envio = XmlNFe.Texto("consReciNFe", new consReciNFe { versao = Versao, tpAmb = cfg.tpAmb, nRec = recibo });
            var ret = new retConsReciNFe { versao = Versao, tpAmb = cfg.tpAmb, verAplic = VerAplic, nRec = recibo, cUF = cfg.cUF, dhRecbto = DateTime.Now };
            if (Lotes.TryGetValue(recibo, out var lote) && lote.Processado > ret.dhRecbto)
                (ret.cStat, ret.xMotivo) = (105, "Lote em processamento");
            else if (lote.Protocolos != null)
                (ret.cStat, ret.xMotivo, ret.protNFe) = (104, "Lote processado", lote.Protocolos);
            else
                (ret.cStat, ret.xMotivo) = (106, "Lote não localizado");
            return new RetornoNFeRetAutorizacao { EnvioStr = envio, Retorno = ret, RetornoStr = XmlNFe.Texto("retConsReciNFe", ret) };
        }

        /// <summary>Confere a assinatura de infNFe e a chave do Id contra os campos do documento.</summary>
        private protNFe Protocolar(XmlElement nfe)
        {
            var inf = (XmlElement)nfe.GetElementsByTagName("infNFe", XmlNFe.Ns)[0];
            var id = inf.GetAttribute("Id");
            var chave = id.StartsWith("NFe") ? id.Substring(3) : id;
            var infProt = new infProt { tpAmb = cfg.tpAmb, verAplic = VerAplic, chNFe = chave, dhRecbto = DateTime.Now };

            var assinatura = new SignedXml(nfe);
            var elSignature = (XmlElement)nfe.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            if (elSignature != null)
                assinatura.LoadXml(elSignature);
            var referencia = elSignature == null ? null : assinatura.SignedInfo.References.OfType<Reference>().FirstOrDefault();
            // Only the signature and the access key are checked here, while the tax authority
            // applies many other rejection rules, so status 100 from this stub does not show that
            // a real authorization would succeed.
            if (referencia == null || referencia.Uri != "#" + id || !assinatura.CheckSignature())
            {
                (infProt.cStat, infProt.xMotivo) = (297, "Rejeição: Assinatura difere do calculado");
            }
            else if (!ChaveAcesso.Valida(chave) || chave != ChaveDoDocumento(inf))
            {
                (infProt.cStat, infProt.xMotivo) = (502, "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes");
            }
            else
            {
                infProt.digVal = Convert.ToBase64String(referencia.DigestValue);
                infProt.nProt = $"1{(int)cfg.cUF:00}{DateTime.Now:yy}{Interlocked.Increment(ref _sequencia):0000000000}";
                (infProt.cStat, infProt.xMotivo) = (100, "Autorizado o uso da NF-e");
            }
            return new protNFe { versao = Versao, infProt = infProt };
        }

        private static string ChaveDoDocumento(XmlElement inf)
        {
            var ide = inf["ide", XmlNFe.Ns];
            var emit = inf["emit", XmlNFe.Ns];
            string Campo(string nome) => ide[nome, XmlNFe.Ns]?.InnerText ?? "";
            return ChaveAcesso.Montar(Campo("cUF"), DateTimeOffset.Parse(Campo("dhEmi")), (emit["CNPJ", XmlNFe.Ns] ?? emit["CPF", XmlNFe.Ns])?.InnerText,
                Campo("mod"), Campo("serie"), Campo("nNF"), Campo("tpEmis"), Campo("cNF"));
        }
    }
}
