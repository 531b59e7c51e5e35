// Stand-in for the NF-e library: the NF-e 4.00 model; properties are declared in the layout's order.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using NFe.Classes.Informacoes;
using NFe.Classes.Protocolo;
using NFe.Utils;

namespace NFe.Classes
{
    public class NFe
    {
        public infNFe infNFe { get; set; }
        public infNFeSupl infNFeSupl { get; set; }
        /// <summary>Assinatura XML (enveloped) de infNFe, preenchida por Assina.</summary>
        public XmlElement Signature { get; set; }
    }

    public enum VersaoQrCode { QrCodeVersao2 = 2 }

    public class infNFeSupl
    {
        public string qrCode { get; set; }
        public string urlChave { get; set; }
    }

    public class nfeProc
    {
        [XmlAttribute] public string versao { get; set; }
        public NFe NFe { get; set; }
        public protNFe protNFe { get; set; }
    }
}

namespace NFe.Classes.Protocolo
{
    public class protNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public infProt infProt { get; set; }
    }

    public class infProt
    {
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public string chNFe { get; set; }
        public DateTime dhRecbto { get; set; }
        public string nProt { get; set; }
        public string digVal { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
    }
}

namespace NFe.Classes.Informacoes
{
    using Destinatario; using Detalhe; using Emitente; using Identificacao; using Observacoes; using Pagamento;
    using Total; using Transporte; using Shared.NFe.Classes.Informacoes.InfRespTec;

    public class infNFe
    {
        [XmlAttribute] public string versao { get; set; }
        [XmlAttribute] public string Id { get; set; }
        public ide ide { get; set; }
        public emit emit { get; set; }
        public dest dest { get; set; }
        public List<autXML> autXML { get; set; }
        public List<det> det { get; set; } = new List<det>();
        public total total { get; set; }
        public transp transp { get; set; }
        public List<pag> pag { get; set; }
        public infAdic infAdic { get; set; }
        public infRespTec infRespTec { get; set; }
    }

    public class autXML
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
    }
}

namespace Shared.NFe.Classes.Informacoes.InfRespTec
{
    public class infRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Identificacao.Tipos
{
    /// <summary>
    /// Only two of the library's emission types are declared here. The library also has contingency
    /// members such as EPEC and SVC, so code that uses them compiles only against the real library.
    /// </summary>
    public enum TipoEmissao { teNormal = 1, teOffLine = 9 }
    public enum TipoNFe { tnEntrada = 0, tnSaida = 1 }
    /// <summary>
    /// Only tiNFCe is declared here. The library also has the DANFE print modes (none, portrait,
    /// landscape, simplified and electronic message).
    /// </summary>
    public enum TipoImpressao { tiNFCe = 4 }
    public enum FinalidadeNFe { fnNormal = 1 }
    public enum DestinoOperacao { doInterna = 1 }
    public enum ProcessoEmissao { peAplicativoContribuinte = 0 }
    public enum ConsumidorFinal { cfConsumidorFinal = 1 }
    public enum PresencaComprador { pcPresencial = 1 }
}

namespace NFe.Classes.Informacoes.Identificacao
{
    using Tipos;

    public class ide
    {
        public Estado cUF { get; set; }
        public string cNF { get; set; }
        public string natOp { get; set; }
        public ModeloDocumento mod { get; set; }
        public int serie { get; set; }
        public long nNF { get; set; }
        public DateTime dhEmi { get; set; }
        public TipoNFe tpNF { get; set; }
        public DestinoOperacao idDest { get; set; }
        public long cMunFG { get; set; }
        public TipoImpressao tpImp { get; set; }
        public TipoEmissao tpEmis { get; set; }
        public int cDV { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public FinalidadeNFe finNFe { get; set; }
        public ConsumidorFinal indFinal { get; set; }
        public PresencaComprador indPres { get; set; }
        public ProcessoEmissao procEmi { get; set; }
        public string verProc { get; set; }
        public DateTime? dhCont { get; set; }
        public string xJust { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Emitente
{
    public enum CRT { SimplesNacional = 1, SimplesNacionalExcessoSublimite = 2, RegimeNormal = 3 }

    public class emit
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public enderEmit enderEmit { get; set; }
        public string IE { get; set; }
        public CRT CRT { get; set; }
    }

    public class enderEmit
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xBairro { get; set; }
        public long cMun { get; set; }
        public string xMun { get; set; }
        /// <summary>Escrita como sigla (SP), não como código.</summary>
        [XmlElement(DataType = "string")] public Estado UF { get; set; }
        public string CEP { get; set; }
        public int cPais { get; set; }
        public string xPais { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Destinatario
{
    /// <summary>
    /// Only NaoContribuinte is declared here. The library also has ContribuinteICMS = 1 and Isento
    /// = 2, so a buyer with a state registration cannot be expressed with this stub.
    /// </summary>
    public enum indIEDest { NaoContribuinte = 9 }

    public class dest
    {
        /// <summary>Só o leiaute 4.00 existe aqui; a versão não muda os campos.</summary>
        public dest(VersaoServico versao) { }

        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public enderDest enderDest { get; set; }
        public indIEDest indIEDest { get; set; }
        public string IE { get; set; }
    }

    public class enderDest
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xBairro { get; set; }
        public long? cMun { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public int cPais { get; set; }
        public string xPais { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Detalhe.ProdEspecifico
{
    /// <summary>Grupo específico do produto; o elemento leva o nome da classe (comb).</summary>
    public abstract class ProdutoEspecifico { }

    public class comb : ProdutoEspecifico
    {
        public string cProdANP { get; set; }
        public string descANP { get; set; }
        public decimal? pGLP { get; set; }
        public decimal? pGNn { get; set; }
        public decimal? pGNi { get; set; }
        public decimal? vPart { get; set; }
        public string UFCons { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Detalhe
{
    using ProdEspecifico; using Tributacao;

    /// <summary>
    /// Only the value 1 exists here. The library also has ValorDoItemNaoCompoeTotalNF = 0 for items
    /// kept out of the invoice total.
    /// </summary>
    public enum IndicadorTotal { ValorDoItemCompoeTotalNF = 1 }

    public class det
    {
        [XmlAttribute] public int nItem { get; set; }
        public prod prod { get; set; }
        public imposto imposto { get; set; }
    }

    /// <summary>
    /// This stub has fewer product fields than the library: it has no order, import or export
    /// fields, for example. Values that the real prod would carry are simply absent from XML
    /// produced with it.
    /// </summary>
    public class prod
    {
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string CEST { get; set; }
        public string cBenef { get; set; }
        public int CFOP { get; set; }
        public string uCom { get; set; }
        public decimal qCom { get; set; }
        public decimal vUnCom { get; set; }
        public decimal vProd { get; set; }
        public string cEANTrib { get; set; }
        public string uTrib { get; set; }
        public decimal qTrib { get; set; }
        public decimal vUnTrib { get; set; }
        public decimal? vDesc { get; set; }
        public decimal? vOutro { get; set; }
        public IndicadorTotal indTot { get; set; }
        public List<ProdutoEspecifico> ProdutoEspecifico { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Detalhe.Tributacao
{
    using Estadual; using Federal;

    public class imposto
    {
        public decimal? vTotTrib { get; set; }
        public ICMS ICMS { get; set; }
        public PIS PIS { get; set; }
        public COFINS COFINS { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos
{
    public enum OrigemMercadoria { Nacional = 0, Estrangeira = 1, EstrangeiraMercadoInterno = 2, Nacional40a70 = 3, NacionalProcessoBasico = 4, NacionalAte40 = 5, EstrangeiraSemSimilar = 6, EstrangeiraInternoSemSimilar = 7, NacionalAcima70 = 8 }

    [Digitos(2)]
    public enum Csticms { Cst00 = 0, Cst10 = 10, Cst20 = 20, Cst30 = 30, Cst40 = 40, Cst41 = 41, Cst50 = 50, Cst51 = 51, Cst60 = 60, Cst61 = 61, Cst70 = 70, Cst90 = 90 }

    public enum Csosnicms { Csosn101 = 101, Csosn102 = 102, Csosn103 = 103, Csosn201 = 201, Csosn202 = 202, Csosn203 = 203, Csosn300 = 300, Csosn400 = 400, Csosn500 = 500, Csosn900 = 900 }

    /// <summary>modBC; os nomes seguem ModalidadeBCPDV.</summary>
    public enum DeterminacaoBaseIcms { DbiMargemValorAgregado = 0, DbiPauta = 1, DbiPrecoTabelado = 2, DbiValorOperacao = 3 }

    /// <summary>modBCST; os nomes seguem ModalidadeBCSTPDV.</summary>
    public enum DeterminacaoBaseIcmsSt { DbisPrecoTabelado = 0, DbisListaNegativa = 1, DbisListaPositiva = 2, DbisListaNeutra = 3, DbisMargemValorAgregado = 4, DbisPauta = 5, DbisValorOperacao = 6 }
}

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual
{
    using Tipos;

    public class ICMS
    {
        public ICMSBasico TipoICMS { get; set; }
    }

    /// <summary>Grupo de ICMS; o elemento leva o nome da classe (ICMS00, ICMSSN102...).</summary>
    public abstract class ICMSBasico { }

    /// <summary>
    /// The library's ICMS00 also carries the optional FCP fields (pFCP, vFCP), which this stub
    /// omits. FCP on an item therefore does not reach the XML here.
    /// </summary>
    public class ICMS00 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
    }

    public class ICMS10 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
    }

    public class ICMS20 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal pRedBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
    }

    public class ICMS30 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
    }

    /// <summary>CST 40, 41 e 50.</summary>
    public class ICMS40 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
    }

    public class ICMS51 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
    }

    public class ICMS60 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
    }

    public class ICMS61 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal qBCMonoRet { get; set; }
        public decimal adRemICMSRet { get; set; }
        public decimal vICMSMonoRet { get; set; }
    }

    public class ICMS70 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal pRedBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
    }

    public class ICMS90 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms? modBC { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pRedBC { get; set; }
        public decimal? pICMS { get; set; }
        public decimal? vICMS { get; set; }
        public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal? vBCST { get; set; }
        public decimal? pICMSST { get; set; }
        public decimal? vICMSST { get; set; }
    }

    public class ICMSSN101 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public decimal pCredSN { get; set; }
        public decimal vCredICMSSN { get; set; }
    }

    /// <summary>CSOSN 102, 103, 300 e 400.</summary>
    public class ICMSSN102 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
    }

    public class ICMSSN201 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal pCredSN { get; set; }
        public decimal vCredICMSSN { get; set; }
    }

    /// <summary>CSOSN 202 e 203.</summary>
    public class ICMSSN202 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
    }

    public class ICMSSN500 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
    }

    public class ICMSSN900 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcms? modBC { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pRedBC { get; set; }
        public decimal? pICMS { get; set; }
        public decimal? vICMS { get; set; }
        public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal? vBCST { get; set; }
        public decimal? pICMSST { get; set; }
        public decimal? vICMSST { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos
{
    [Digitos(2)]
    public enum CSTPIS { pis01 = 1, pis02 = 2, pis04 = 4, pis05 = 5, pis06 = 6, pis07 = 7, pis08 = 8, pis09 = 9, pis49 = 49 }

    [Digitos(2)]
    public enum CSTCOFINS { cofins01 = 1, cofins02 = 2, cofins04 = 4, cofins05 = 5, cofins06 = 6, cofins07 = 7, cofins08 = 8, cofins09 = 9, cofins49 = 49 }
}

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Federal
{
    using Tipos;

    public class PIS { public PISBasico TipoPIS { get; set; } }
    /// <summary>Grupo de PIS; o elemento leva o nome da classe.</summary>
    public abstract class PISBasico { }
    public class PISAliq : PISBasico
    {
        public CSTPIS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pPIS { get; set; }
        public decimal vPIS { get; set; }
    }
    public class PISNT : PISBasico { public CSTPIS CST { get; set; } }
    public class PISOutr : PISBasico
    {
        public CSTPIS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pPIS { get; set; }
        public decimal vPIS { get; set; }
    }

    public class COFINS { public COFINSBasico TipoCOFINS { get; set; } }
    /// <summary>Grupo de COFINS; o elemento leva o nome da classe.</summary>
    public abstract class COFINSBasico { }
    public class COFINSAliq : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pCOFINS { get; set; }
        public decimal vCOFINS { get; set; }
    }
    public class COFINSNT : COFINSBasico { public CSTCOFINS CST { get; set; } }
    public class COFINSOutr : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pCOFINS { get; set; }
        public decimal vCOFINS { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Total
{
    public class total { public ICMSTot ICMSTot { get; set; } }

    public class ICMSTot
    {
        public decimal vBC { get; set; }
        public decimal vICMS { get; set; }
        public decimal? vICMSDeson { get; set; }
        public decimal? vFCPUFDest { get; set; }
        public decimal? vICMSUFDest { get; set; }
        public decimal? vICMSUFRemet { get; set; }
        public decimal vFCP { get; set; }
        public decimal vBCST { get; set; }
        public decimal vST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? vFCPSTRet { get; set; }
        public decimal? qBCMonoRet { get; set; }
        public decimal? vICMSMonoRet { get; set; }
        public decimal vProd { get; set; }
        public decimal vFrete { get; set; }
        public decimal vSeg { get; set; }
        public decimal vDesc { get; set; }
        public decimal vII { get; set; }
        public decimal vIPI { get; set; }
        public decimal? vIPIDevol { get; set; }
        public decimal vPIS { get; set; }
        public decimal vCOFINS { get; set; }
        public decimal vOutro { get; set; }
        public decimal vNF { get; set; }
        public decimal? vTotTrib { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Transporte
{
    /// <summary>
    /// Only mfSemFrete exists here. The library also has the modes for freight paid by the issuer,
    /// by the recipient and by third parties.
    /// </summary>
    public enum ModalidadeFrete { mfSemFrete = 9 }

    public class transp { public ModalidadeFrete modFrete { get; set; } }
}

namespace NFe.Classes.Informacoes.Pagamento
{
    [Digitos(2)]
    public enum FormaPagamento
    {
        fpDinheiro = 1, fpCheque = 2, fpCartaoCredito = 3, fpCartaoDebito = 4, fpCreditoEmLoja = 5,
        fpValeAlimentacao = 10, fpValeRefeicao = 11, fpValePresente = 12, fpValeCombustivel = 13,
        fpDuplicataMercantil = 14, fpBoletoBancario = 15, fpDepositoBancario = 16, fpPagamentoInstantaneoPIX = 17,
        fpTransferenciabancario = 18, fpProgramadefidelidade = 19, fpSemPagamento = 90, fpOutro = 99
    }

    /// <summary>tBand: o valor é o código do leiaute (01 Visa, 02 Mastercard... 99 outros).</summary>
    [Digitos(2)]
    public enum BandeiraCartao { bcOutros = 99 }

    public enum TipoIntegracaoPagamento { TipIntegradoAutomacao = 1, TipNaoIntegrado = 2 }

    public class pag
    {
        public List<detPag> detPag { get; set; }
        public decimal? vTroco { get; set; }
    }

    /// <summary>
    /// The library's detPag also carries indPag and xPag, and its card carries the acquirer CNPJ,
    /// none of which this stub has.
    /// </summary>
    public class detPag
    {
        public FormaPagamento tPag { get; set; }
        public decimal vPag { get; set; }
        public card card { get; set; }
    }

    public class card
    {
        public TipoIntegracaoPagamento tpIntegra { get; set; }
        public BandeiraCartao tBand { get; set; }
        public string cAut { get; set; }
    }
}

namespace NFe.Classes.Informacoes.Observacoes
{
    public class infAdic { public string infCpl { get; set; } }
}
