/*
 * Builds an NFC-e from a sale, its items and its payments, then signs, validates and sends it to
 * SEFAZ through ServicosNFe, and turns the answer into a NotaFiscalAutorizarResultDto.
 * InicializarServicoNFe must run first: it fills configuracaoServico, emitente and
 * enderecoEmitente and sets emissaoConfigurada, which AutorizarNFe checks. AutorizarNFe calls
 * GetNFe, whose GetInf fans out to builders for identification, issuer, recipient, items and
 * taxes, totals, payment and additional text, several of which read AppInfo settings. Failures
 * during the SEFAZ exchange land in one catch. The final status then picks authorized, rejected or
 * offline contingency, and the XML is written to a local folder.
 */
using DFe.Classes.Flags;
using DFe.Utils;
using NFe.Classes;
using NFe.Classes.Informacoes;
using NFe.Classes.Informacoes.Destinatario;
using NFe.Classes.Informacoes.Detalhe;
using NFe.Classes.Informacoes.Detalhe.ProdEspecifico;
using NFe.Classes.Informacoes.Detalhe.Tributacao;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos;
using NFe.Classes.Informacoes.Emitente;
using NFe.Classes.Informacoes.Identificacao;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Informacoes.Observacoes;
using NFe.Classes.Informacoes.Pagamento;
using NFe.Classes.Informacoes.Total;
using NFe.Classes.Informacoes.Transporte;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Tipos;
using NFe.Servicos;
using NFe.Servicos.Retorno;
using NFe.Utils;
using NFe.Utils.Excecoes;
using NFe.Utils.InformacoesSuplementares;
using NFe.Utils.NFe;
using Shared.NFe.Classes.Informacoes.InfRespTec;
using PDV.Data.Converters;
using PDV.Data.Core;
using PDV.Data.Domain.Dto;
using PDV.Data.Extensions;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Data.Services;
using PDV.Data.Utils;
using PDV.Domain.Sistema;
using PDV.Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PDV.Domain.Enum;
using PDV.Data.Enums;
using System.IO;
using PDV.Data.Domain;

namespace PDV.Data.Controllers
{
    /// <summary>
    /// Controller para manipular notas fiscais.
    /// </summary>
    public class NotaFiscalController
    {
        /// <summary>
        /// One repository per controller instance; InicializarServicoNFe uses it to load the
        /// issuer's city by empresa.CidadeId.
        /// </summary>
        CidadeRepository cidadeRepository = new CidadeRepository();
        /// <summary>
        /// Used by GetDetPag to load each payment's Titulo by TituloId, whose SolicitarDadosCartao
        /// flag decides whether a card group is written.
        /// </summary>
        TituloRepository _tituloRepository = new TituloRepository();


        #region Propriedades

        /// <summary>
        /// Instancia do serviço.
        /// </summary>
        private ConfiguracaoServico configuracaoServico { get; set; }

        /// <summary>
        /// Dados do emitente.
        /// </summary>
        public emit emitente { get; set; }

        /// <summary>
        /// Endereço do emitente.
        /// </summary>
        public enderEmit enderecoEmitente { get; set; }

        /// <summary>
        /// Informa se a emissão está configurada.
        /// </summary>
        public bool emissaoConfigurada { get; set; }

        #endregion

        #region Métodos
        /// <summary>
        /// Inicializar dados para a emissão da nota fiscal.  
        /// </summary>
        public async Task InicializarServicoNFe()
        {
            // Obter tipo do ambiente.
            TipoAmbiente tpAmbiente = TipoAmbiente.Producao;
            // Production is the default. The terminal's homologation flag switches the service
            // environment here, and later replaces the issuer name, the recipient name and the
            // first item's description with the fixed test text.
            if (AppInfo.ConfiguracaoTerminal.AmbienteHomologacao) { tpAmbiente = TipoAmbiente.Homologacao; }

            // Obter UF da empresa.
            DFe.Classes.Entidades.Estado uf;
            // The company's UF text must match a DFe Estado member name. When TryParse fails, no
            // error is raised here and uf keeps the enum's default value, which then goes into cUF
            // of the service configuration.
            Enum.TryParse<DFe.Classes.Entidades.Estado>(AppInfo.Empresa.UF, out uf);

            // Both CSC values are required before the configuration is built, because AutorizarNFe
            // passes them to the QR code builder. An empty or null value stops initialization with
            // an ApplicationException.
            if (string.IsNullOrEmpty(AppInfo.ConfiguracaoGestor.CSC_ID))
            {
                throw new System.ApplicationException("ID CSC não definido nos parâmetros da empresa.");
            }
            else if (string.IsNullOrEmpty(AppInfo.ConfiguracaoGestor.CSC_Numero))
            {
                throw new System.ApplicationException("Número CSC não definido nos parâmetros da empresa.");
            }


            // Instanciar configuração do serviço.
            configuracaoServico = new ConfiguracaoServico()
            {
                tpAmb = tpAmbiente,
                cUF = uf,
                tpEmis = TipoEmissao.teNormal,
                VersaoNFeDistribuicaoDFe = VersaoServico.Versao400,
                VersaoRecepcaoEventoManifestacaoDestinatario = VersaoServico.Versao100,
                VersaoNfeDownloadNF = VersaoServico.Versao400,
                ModeloDocumento = DFe.Classes.Flags.ModeloDocumento.NFCe,
                DiretorioSchemas = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas", "NFe"),
                TimeOut = 20000,
                Certificado = GetConfiguracaoCertificado(),
                DefineVersaoServicosAutomaticamente = true, // Buscará na SEFAZ a versão dos serviços.
                VersaoNFeAutorizacao = VersaoServico.Versao400,
                VersaoLayout = VersaoServico.Versao400,
                SalvarXmlServicos = false,
                DiretorioSalvarXml = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", "CybeviaNFCe"),
            };

            Empresa empresa = AppInfo.Empresa;
            if (empresa == null)
            {
                throw new Exception("Empresa não definida");
            }

            // Obter cidade do emitente.
            Cidade cidade = cidadeRepository.GetById(empresa.CidadeId);
            // The city record is required because the issuer address takes its IBGE code and name
            // only from it. CodigoIbge goes through int.Parse below, so a non-numeric code throws
            // FormatException.
            if (cidade == null) { throw new Exception("Cidade do emitente não encontrada."); }

            // Dados do endereco do emitente.
            enderecoEmitente = new enderEmit()
            {
                xLgr = empresa.Logradouro?.Trim(),
                nro = empresa.Numero?.Trim(),
                xBairro = empresa.Bairro?.Trim(),
                UF = empresa.UF.EstadoSigla(),
                cMun = int.Parse(cidade.CodigoIbge),
                xMun = cidade.Nome?.Trim(),
                CEP = empresa.CEP?.Trim().LetrasNumeros()
            };

            // The numeric value of RegimeTributario is cast straight into the library's CRT enum,
            // so the two enums must share numbering. GetDetalhe reads the same value again to
            // choose between the CST and CSOSN builders.
            int regimeTributario = (int)empresa.RegimeTributario;
            // Punctuation is stripped with LetrasNumeros so the document can be tested by IsCnpj
            // and IsCpf. When it passes neither test, both CNPJ and CPF of the emitente stay null.
            string strCnpjCpfEmitente = empresa.CnpjCpf.LetrasNumeros();

            // Dados do emitente.
            emitente = new emit()
            {
                xFant = empresa.NomeFantasia?.Trim(),
                xNome = AppInfo.ConfiguracaoTerminal.AmbienteHomologacao ? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : empresa.RazaoSocial?.Trim(),
                IE = empresa.IeRg?.Trim(),
                CRT = (NFe.Classes.Informacoes.Emitente.CRT)Enum.ToObject(typeof(NFe.Classes.Informacoes.Emitente.CRT), regimeTributario),
                CNPJ = strCnpjCpfEmitente.IsCnpj() ? strCnpjCpfEmitente : null,
                CPF = strCnpjCpfEmitente.IsCpf() ? strCnpjCpfEmitente : null
            };

            // Set only after every step above completes. A later call that throws does not reset a
            // true value left by an earlier successful call. AutorizarNFe refuses to run while
            // this is false.
            emissaoConfigurada = true;
        }

        /// <summary>
        /// Runs the full emission for one sale: build, sign, add the QR code, validate, send, poll
        /// in asynchronous mode, then classify. Exceptions from signing through polling are caught
        /// and become a contingency or error result. Exceptions from the request checks, from
        /// GetNFe, from contingency re-signing and from saving the local XML reach the caller.
        /// </summary>
        public NotaFiscalAutorizarResultDto AutorizarNFe(AutorizarNFeRequest request)
        {
            // The three checks run in this order, so an unconfigured controller reports that first
            // even when request is also null.
            if (!emissaoConfigurada)
            {
                throw new System.ApplicationException("Para emitir NFC-e, o serviço deve ser configurado sem erro(s)");
            }
            else if (request == null)
            {
                throw new ArgumentNullException("Request não informado");
            }
            else if (configuracaoServico == null)
            {
                throw new System.ApplicationException("Serviço não configurado");
            }
            // The lists are used as given. GetInf iterates itens and GetPagamento iterates
            // pagamentos, outside the try below, so their errors reach the caller.
            Venda venda = request.Venda;
            List<VendaItem> itens = request.Itens;
            List<VendaPag> pagamentos = request.Pagamentos;

            // The whole infNFe is built before any SEFAZ call. A missing or unknown CST, an
            // unknown modality or a payment type of Nenhum throws here, not into the catch.
            NFe.Classes.NFe nfe = GetNFe(venda, itens, pagamentos);

            // In synchronous mode only retornoNFeSincrono is filled. In asynchronous mode it holds
            // the lot reply, and retornoNFeAssincrono holds the latest receipt query.
            RetornoNFeAutorizacao retornoNFeSincrono = null;
            RetornoNFeRetAutorizacao retornoNFeAssincrono = null;

            infRec infRecibo = null;

            // -1 means no status was read. cStatConsulta keeps it when the process fails before
            // any protocol arrives. That routes the result to contingency, because -1 is neither
            // 100 nor 200 or more.
            int cStatAutorizacao = -1;
            int cStatConsulta = -1;
            string retornoWebService = string.Empty;
            string chaveAcesso = string.Empty;
            string numeroProtocoloAnterior = string.Empty;
            string strNumeroProtocolo = string.Empty;
            string strStatus = string.Empty;

            // ServicosNFe works with the configuration from InicializarServicoNFe, including the
            // certificate bytes and the 20000 timeout.
            ServicosNFe Servicos = new ServicosNFe(configuracaoServico);

            string nfeProc;
            NotaFiscalAutorizarResultDto result;
            try
            {
                // Assinar a NFe
                nfe.Assina(configuracaoServico);

                // The CSC pair is read from AppInfo again here, not from the values checked during
                // initialization, so it is validated once more before the QR code is built.
                if (nfe.infNFe.ide.mod == DFe.Classes.Flags.ModeloDocumento.NFCe)
                {
                    if (string.IsNullOrEmpty(PDV.Data.Core.AppInfo.ConfiguracaoGestor.CSC_ID))
                    {
                        throw new System.ApplicationException("ID CSC não definido nos parâmetros da empresa.");
                    }
                    else if (string.IsNullOrEmpty(PDV.Data.Core.AppInfo.ConfiguracaoGestor.CSC_Numero))
                    {
                        throw new System.ApplicationException("Número CSC não definido nos parâmetros da empresa.");
                    }
                    // QRCODE.
                    nfe.infNFeSupl = new infNFeSupl();
                    // urlChave and qrCode both read the signed nfe, so they are built after
                    // Assina. The QR code uses version 2 and receives the CSC ID and number.
                    nfe.infNFeSupl.urlChave = ExtinfNFeSupl.ObterUrlConsulta(nfe.infNFeSupl, nfe, VersaoQrCode.QrCodeVersao2);
                    nfe.infNFeSupl.qrCode = ExtinfNFeSupl.ObterUrlQrCode(nfe.infNFeSupl, nfe, VersaoQrCode.QrCodeVersao2, PDV.Data.Core.AppInfo.ConfiguracaoGestor.CSC_ID, PDV.Data.Core.AppInfo.ConfiguracaoGestor.CSC_Numero);
                }
                else
                {
                    throw new System.ApplicationException("PDV configurado apenas para emissão de NFC-e");
                }

                // Validar a mensagem NFe com o XSD.   
                nfe.Valida(configuracaoServico);

                // Verificar se terminal está configurado para emitir em contingência offline
                if (AppInfo.ConfiguracaoTerminal.HabilitarContingenciaOffline)
                {
                    // Throwing here skips the SEFAZ call and lands in the catch below with
                    // cStatConsulta at -1. The note then follows the same contingency path as a
                    // communication failure.
                    throw new Exception("Emissão em contingência");
                }

                // An indicator other than Sincrono or Assincrono throws inside the try, so it also
                // ends as a contingency result.
                IndicadorSincronizacao objIndicadorSincronizacao = GetIndicadorSincronizacao();

                //Envia a NFe para autorização
                retornoNFeSincrono = Servicos.NFeAutorizacao(0, objIndicadorSincronizacao, new List<NFe.Classes.NFe>() { nfe }, true);
                // A null answer becomes a ComunicacaoException so it takes the same catch path as
                // a network failure.
                if (retornoNFeSincrono == null) { throw new ComunicacaoException(ServicoNFe.NfeRetAutorizacao, "Nenhuma informação recebida do WebService."); }

                // The lot request and reply texts are saved as env-lote and ret-lote under the
                // CNPJ already set on nfe.infNFe.emit.
                try
                {
                    string cnpjEmitente = nfe.infNFe.emit.CNPJ;

                    // Salvar arquivos de envio e retorno.
                    Util.SalvarArquivoXML(retornoNFeSincrono.EnvioStr, "env-lote", TipoDiretorioXML.Docs, cnpjEmitente);
                    Util.SalvarArquivoXML(retornoNFeSincrono.RetornoStr, "ret-lote", TipoDiretorioXML.Docs, cnpjEmitente);
                }
                catch (Exception)
                {
                    /* Não interromper processo de sincronização em caso de erro aqui */
                }

                // Obter o número do protocolo retornado.
                if (IndicadorSincronizacaoNotaFiscalEnumPDV.Assincrono == AppInfo.ConfiguracaoGestor.IndicadorSincronizacaoNotaFiscal)
                {
                    // In asynchronous mode the first answer only acknowledges the lot. Its infRec
                    // supplies nRec for the receipt queries and tMed for the wait between them.
                    if (retornoNFeSincrono != null && retornoNFeSincrono.Retorno != null)
                    {
                        cStatAutorizacao = retornoNFeSincrono.Retorno.cStat;
                        infRecibo = retornoNFeSincrono.Retorno.infRec;
                    }

                    // Consultar NFe enquanto não for autorizada. 
                    int tentativasConsulta = 0;
                    // Polls the receipt while the service answers 105, which means the lot was
                    // received but not yet processed, waiting the mean time tMed of the receipt
                    // between queries; the counter allows at most six queries before giving up
                    // with an exception.
                    do
                    {
                        // Intervalo entre consultas.
                        if (tentativasConsulta > 5)
                        {
                            // Limite de tentativas de consulta do recibo até obter a autorização ou rejeição da nota. 
                            throw new Exception("Houve muitas tentativas de autorização sem exito. Verifique o status do WebService e tente novamente.");
                        }
                        else
                        {
                            // Post-increment makes the first pass query at once: the counter is
                            // compared as 0 and becomes 1. From the second pass on, Thread.Sleep
                            // blocks the calling thread for tMed seconds first. Example: tMed 3
                            // and answers 105, 105, 105, 100 give queries at about 0, 3, 6 and 9
                            // seconds.
                            if (tentativasConsulta++ > 0)
                            {
                                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(infRecibo.tMed));
                            }

                            //Consultar a NFe enquanto não for autorizada, pode demorar o processamento      
                            RetornoNFeRetAutorizacao objRetornoRetorno = Servicos.NFeRetAutorizacao(infRecibo.nRec);
                            // A null query answer becomes a ComunicacaoException, so
                            // retornoNFeAssincrono keeps the previous query's answer, if any.
                            if (objRetornoRetorno == null) { throw new ComunicacaoException(ServicoNFe.NfeRetAutorizacao, "Nenhuma informação recebida do WebService."); }
                            retornoNFeAssincrono = objRetornoRetorno;

                            // When Retorno is null, cStatAutorizacao keeps its last value; if that
                            // was 105, the loop queries again.
                            if (retornoNFeAssincrono.Retorno != null)
                            {
                                cStatAutorizacao = retornoNFeAssincrono.Retorno.cStat;
                            }
                        }
                    }
                    while (cStatAutorizacao == 105);
                }
            }
            catch (Exception ex)
            {
                // Every exception from signing to polling ends here. Its message becomes the
                // returned text, and -1 marks the status. A protocol read after this block can
                // still override both.
                cStatConsulta = -1;
                retornoWebService = ex.Message;

                // Any other Id length, including a null Id, leaves chaveAcesso empty.
                if (nfe.infNFe.Id?.Length == 47) // Chave com o texto "NFe" na frente.
                {
                    chaveAcesso = nfe.infNFe.Id.Substring(3, 44);
                }
            }

            // Protocol sources are tried in order: the asynchronous query's first protNFe, then
            // the synchronous answer's protNFe, then the synchronous lot status. Values read here
            // replace the text and status set by the catch.
            protNFe oProtNFe = null;
            // An async query that never got a protocol (lot still processing) keeps the error
            // from the catch above.
            if (retornoNFeAssincrono?.Retorno?.protNFe?.Any() == true)
            {
                // Only the first protocol is read; the lot sent holds a single NFe, so it is the
                // protocol for this note.
                cStatConsulta = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault().infProt.cStat;
                retornoWebService = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault().infProt.xMotivo;
                oProtNFe = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault();
                chaveAcesso = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault().infProt.chNFe;
                strNumeroProtocolo = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault().infProt.nProt;
                strStatus = retornoNFeAssincrono.Retorno.protNFe.FirstOrDefault().infProt.dhRecbto.ToString();
            }
            else if (retornoNFeSincrono != null && retornoNFeSincrono.Retorno.protNFe != null)
            {
                // In synchronous mode the protocol comes back inside the authorization answer
                // itself, with the same fields as the asynchronous path.
                cStatConsulta = retornoNFeSincrono.Retorno.protNFe.infProt.cStat;
                retornoWebService = retornoNFeSincrono.Retorno.protNFe.infProt.xMotivo;
                oProtNFe = retornoNFeSincrono.Retorno.protNFe;
                chaveAcesso = retornoNFeSincrono.Retorno.protNFe.infProt.chNFe;
                strNumeroProtocolo = retornoNFeSincrono.Retorno.protNFe.infProt.nProt;
                strStatus = retornoNFeSincrono.Retorno.protNFe.infProt.dhRecbto.ToString();
            }
            else if (retornoNFeAssincrono == null && retornoNFeSincrono != null && retornoNFeSincrono.Retorno != null)
            {
                // With no protocol at all, the lot-level cStat and xMotivo are used. A lot status
                // of 200 or more gives an error result; anything below except 100 gives
                // contingency.
                cStatConsulta = retornoNFeSincrono.Retorno.cStat;
                retornoWebService = retornoNFeSincrono.Retorno.xMotivo;
            }

            // Success is true on every path that reaches this point, so callers read SituacaoNFe
            // and Cstat for the outcome.
            result = new NotaFiscalAutorizarResultDto()
            {
                Success = true,
                Data = nfe,
                ChaveAcesso = chaveAcesso,
                RetornoWebService = retornoWebService,
                Cstat = cStatConsulta,
                Protocolo = strNumeroProtocolo,
                ProtocoloDH = strStatus,
            };
            // Autorizado
            if (cStatConsulta == 100)
            {
                // The authorized XML wraps the NFe and its protocol in nfeProc. versao comes from
                // retornoNFeSincrono.Retorno, which both modes fill with the lot reply.
                result.SituacaoNFe = SituacaoNFePDV.Autorizado;
                nfeProc = ExtNfeProc.ObterXmlString(new NFe.Classes.nfeProc()
                {
                    NFe = nfe,
                    protNFe = oProtNFe,
                    versao = retornoNFeSincrono.Retorno.versao
                });
            }
            else if (cStatConsulta >= 200)
            {
                // Rejeição (cStat 2xx em diante): volta com o motivo, sem contingência.
                result.SituacaoNFe = SituacaoNFePDV.Erro;
                // A rejection keeps the signed NFe XML without a protocol. The key is the one read
                // from the protocol or from the catch.
                nfeProc = ExtNFe.ObterXmlString(nfe);
            }
            else
            {
                // Example: -1 from the catch and 105 from a lot still in processing both land
                // here, as does every other status below 200 except 100.
                result.SituacaoNFe = SituacaoNFePDV.Contingencia;
                // The emission type, justification and contingency time are changed after the
                // first signature. GerarDadosContingencia therefore signs again, so the saved XML
                // carries a signature that matches its final content; tpEmis is part of the access
                // key, so the key is taken again.
                GerarDadosContingencia(nfe, configuracaoServico);
                // The re-signed Id has the form NFe plus key, so Substring(3) yields the key. It
                // replaces any key taken from the failed attempt.
                result.ChaveAcesso = nfe.infNFe.Id.Substring(3);
                nfeProc = ExtNFe.ObterXmlString(nfe);
            }

            // The XML is written for all three outcomes, named by the key, in the Autorizados
            // folder of the issuer CNPJ. A write failure throws from here after the SEFAZ exchange
            // has already happened.
            GravarXmlDiretorioLocal(result.ChaveAcesso, emitente.CNPJ, nfeProc);

            result.XML = nfeProc;

            // infNFeSupl is set only on the NFC-e path above. EndConsulta therefore carries the QR
            // code text, rebuilt by GerarDadosContingencia in contingency.
            if (nfe.infNFeSupl != null)
            {
                result.EndConsulta = nfe.infNFeSupl.qrCode;
            }
            return result;

        }
        #endregion

        #region Métodos Gets Privados e Auxiliares

        /// <summary>
        /// Obter configuração do certificado.
        /// </summary>
        /// <returns></returns>
        private ConfiguracaoCertificado GetConfiguracaoCertificado()
        {
            // The certificate is read while the service configuration is built, so these
            // exceptions surface from InicializarServicoNFe.
            if (AppInfo.ConfiguracaoGestor == null)
            {
                throw new System.ApplicationException("Nenhuma configuração configurada");
            }


            ConfiguracaoCertificado configuracaoCertificado = new ConfiguracaoCertificado();
            // Only the file type is handled. The stored certificate is Base64 text decoded into
            // bytes for A1ByteArray, and the stored password goes through Decrypt. Invalid Base64
            // makes Convert.FromBase64String throw FormatException; any other certificate type
            // throws ApplicationException.
            if (AppInfo.ConfiguracaoGestor.CertificadoLocal == TipoCertificadoLocalPDV.Arquivo)
            {
                if (string.IsNullOrEmpty(AppInfo.ConfiguracaoGestor.CertificadoDigitalSenha))
                {
                    throw new System.ApplicationException("Senha do certificado digital não informado nos parâmetros da empresa.");
                }
                configuracaoCertificado.TipoCertificado = TipoCertificado.A1ByteArray;
                configuracaoCertificado.ArrayBytesArquivo = Convert.FromBase64String(AppInfo.ConfiguracaoGestor.CertificadoDigitalArquivo);
                configuracaoCertificado.Senha = AppInfo.ConfiguracaoGestor.CertificadoDigitalSenha.Decrypt();
            }
            else
            {
                throw new System.ApplicationException("Tipo de certificado não implementado.");
            }
            return configuracaoCertificado;
        }

        /// <summary>
        /// Obter NFe.
        /// </summary>
        /// <param name="venda">O registro de venda.</param>
        /// <param name="itens">Os itens da venda.</param>
        /// <param name="pagamentos">Os pagamentos da venda.</param>
        /// <returns></returns>
        private NFe.Classes.NFe GetNFe(Venda venda, List<VendaItem> itens, List<VendaPag> pagamentos)
        {
            // Only infNFe is filled here; AutorizarNFe adds the signature and infNFeSupl later.
            NFe.Classes.NFe nfe = new NFe.Classes.NFe();
            nfe.infNFe = GetInf(venda, itens, pagamentos);
            return nfe;
        }

        /// <summary>
        /// Obter informações da NFe.
        /// </summary>
        /// <param name="venda">O registro de venda.</param>
        /// <param name="itens">Os itens da venda.</param>
        /// <param name="pagamentos">Os pagamentos da venda.</param>
        /// <returns></returns>
        private infNFe GetInf(Venda venda, List<VendaItem> itens, List<VendaPag> pagamentos)
        {
            // Variáveis de controle do PIS/COFINS.
            bool existeCSOSN0101 = false; // Para informar no tributo geral.
            // Both flags are set while the items are built and passed on afterwards:
            // existeCSOSN0101 to GetInformacaoAdicional and tributacaoANP to GetTotal.
            bool tributacaoANP = false;

            // The initializer runs the builders in this order. GetIdentificacao reads
            // enderecoEmitente and configuracaoServico, GetEmitente attaches the address to the
            // shared emitente, and GetDestinatario returns null for a sale without a customer
            // document.
            infNFe retorno = new infNFe()
            {
                versao = Conversao.VersaoServicoParaString(configuracaoServico.VersaoNFeAutorizacao),
                // Obter dados do identificador.
                ide = GetIdentificacao(venda),
                emit = GetEmitente(),
                dest = GetDestinatario(venda),
                transp = GetTransporte()
            };

            // Detalhe dos Itens
            foreach (VendaItem item in itens)
            {
                // Each det comes from one sale item. The whole list is passed too, so GetProduto
                // can find the first item in homologation.
                retorno.det.Add(GetDetalhe(item, itens));

                // Analisar os dados de ICMS.
                det det = retorno.det.LastOrDefault();
                // This is an exact type comparison: only an object whose runtime type is ICMSSN101
                // sets the flag. That flag allows the credit sentence in GetInformacaoAdicional.
                if (det.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN101))
                {
                    existeCSOSN0101 = true;
                }
                // CST 61 (ICMS monofásico retido) leva os totais de vICMSMonoRet e qBCMonoRet.
                if (det.imposto.ICMS.TipoICMS is ICMS61)
                {
                    tributacaoANP = true;
                }
            }

            // The accountant goes into autXML only when the flag is on and a document is filled. A
            // value that passes IsCpf goes in CPF, and any other value goes in CNPJ exactly as
            // stored.
            if (AppInfo.ConfiguracaoGestor.FiscalIncluirContadorAutorizado && !string.IsNullOrEmpty(AppInfo.ConfiguracaoGestor.ContadorCnpjCpf))
            {
                retorno.autXML = new System.Collections.Generic.List<autXML>();

                if (AppInfo.ConfiguracaoGestor.ContadorCnpjCpf.IsCpf())
                {
                    retorno.autXML.Add(
                        new autXML()
                        {
                            CPF = AppInfo.ConfiguracaoGestor.ContadorCnpjCpf,
                        });
                }
                else
                {
                    retorno.autXML.Add(
                        new autXML()
                        {
                            CNPJ = AppInfo.ConfiguracaoGestor.ContadorCnpjCpf,
                        });
                }
            }
            // The same fixed technical-responsible data is written into every note, whatever the
            // company.
            retorno.infRespTec = new infRespTec()
            {
                CNPJ = "00000000000000",
                email = "suporte@softwarehouse.example",
                fone = "0000000000",
                xContato = "Responsavel Tecnico"
            };

            // Informações de Totais.
            retorno.total = GetTotal(venda, itens, tributacaoANP);
            // Informações do pagamento.
            retorno.pag = GetPagamento(venda, pagamentos);

            // Built last because it needs the CSOSN 101 flag collected in the item loop.
            retorno.infAdic = GetInformacaoAdicional(venda, itens, existeCSOSN0101);

            return retorno;
        }

        // Informações adicionais. Mensagens e informações fixas.
        private infAdic GetInformacaoAdicional(Venda venda, List<VendaItem> itens, bool existeCSOSN0101)
        {
            // Informações complementares.
            infAdic retorno = new infAdic();

            // Obter totalização do crédito do ICMS.
            decimal valorCreditoICMS = itens.Sum(x => x.ValorCreditoICMS);
            // The credit sentence needs both a positive summed credit and at least one CSOSN 101
            // item. With a zero total no sentence is written, even if a 101 item exists.
            if (valorCreditoICMS > 0)
            {
                if (existeCSOSN0101)
                {
                    // Example: item credits of 1.20 and 0.80 sum to 2.00. The sentence states that
                    // value and the configured rate, both formatted N2 in the current culture.
                    retorno.infCpl += "PERMITE O APROVEITAMENTO DO CRÉDITO DE ICMS NO VALOR DE " + valorCreditoICMS.ToString("N2") + ". " +
                                      "COM ALÍQUOTA DE " + AppInfo.ConfiguracaoGestor.CreditoICMSAliquota.ToString("N2") + "%.";
                }
            }

            // Verificar se há valores para devolver de troco.
            if (venda.ValorRestante < 0)
            {
                // A negative ValorRestante means change is due. The text is appended straight
                // after any earlier text with no separator, and ValorTroco uses default decimal
                // formatting.
                retorno.infCpl += $"Troco: {venda.ValorTroco}";
            }

            // Obter mensagem da venda.
            if (!string.IsNullOrEmpty(venda.NotaFiscalInfoContribuinte))
            {
                // The sale's own message is normalized and may carry the placeholders handled
                // below, so it must be appended before the replacements run.
                retorno.infCpl += venda.NotaFiscalInfoContribuinte.NormalizarTextoNFe();
            }


            // Processar a mensagem padrão.
            if (!string.IsNullOrEmpty(retorno.infCpl))
            {
                // Placeholders are replaced only when some text exists. The credit placeholder is
                // filled from the summed item credit even when no CSOSN 101 item exists.
                retorno.infCpl = retorno.infCpl.Replace("[VALOR_CREDITO_ICMS]", itens.Sum(x => x.ValorCreditoICMS).ToString("N2"));
                retorno.infCpl = retorno.infCpl.Replace("[ALIQUOTA_CREDITO_ICMS]", AppInfo.ConfiguracaoGestor.CreditoICMSAliquota.ToString("N2"));

                // Tributos
                if (retorno.infCpl.IndexOf("[TOTAL_TRIBUTOS]") >= 0)
                {
                    // Example: item tax estimates of 8.00 and 4.50 with a net value of 100.00 give
                    // 12.50 and a percentage of 12.5 before Valor(2). Both are inserted with the
                    // IBPT source text.
                    decimal valorTributo = itens.Sum(x => x.NotaFiscalValorTributos);
                    decimal perc = (valorTributo * 100 / venda.ValorLiquido).Valor(2);
                    retorno.infCpl = retorno.infCpl.Replace("[TOTAL_TRIBUTOS]", string.Format("VALOR APROXIMADO TRIBUTOS R$ {0} ({1}%) - FONTE: IBPT", valorTributo.ToString("N2"), perc.ToString("N2")));
                }

                // E-Mail
                if (retorno.infCpl.IndexOf("[EMAIL]") >= 0)
                {
                    // Without a customer e-mail the placeholder is removed. Spacing around it
                    // stays, and the Trim below handles only the ends.
                    if (venda != null && !string.IsNullOrEmpty(venda.ClienteEmail))
                    {
                        retorno.infCpl = retorno.infCpl.Replace("[EMAIL]", "E-MAIL: " + venda.ClienteEmail);
                    }
                    else
                    {
                        retorno.infCpl = retorno.infCpl.Replace("[EMAIL]", "");
                    }
                }

                // Remover espaços das extremidades.
                if (!string.IsNullOrEmpty(retorno.infCpl))
                {
                    // Trim touches only the ends. When no piece was appended, infCpl stays null
                    // and this whole block is skipped.
                    retorno.infCpl = retorno.infCpl.Trim();
                }
            }
            return retorno;
        }

        /// <summary> 
        /// Obter forma de pagamento correspondente para o padrão.
        /// </summary>
        /// <param name="tipoTitulo"></param>
        /// <returns></returns>
        public FormaPagamento GetTipoPagamento(TipoTituloPDV tipoTitulo)
        {
            // Nenhum is rejected before conversion. Other types map through ToFormaPagamento, and
            // a duplicata result is replaced by crédito em loja, so this method never returns
            // fpDuplicataMercantil.
            if (tipoTitulo == TipoTituloPDV.Nenhum)
            {
                throw new System.Exception("Tipo do título não configurado.");
            }

            FormaPagamento result = tipoTitulo.ToFormaPagamento();
            // Alterar Duplicata Mercantil para Crédito em Loja.
            if (result == FormaPagamento.fpDuplicataMercantil)
            {
                result = FormaPagamento.fpCreditoEmLoja;
            }

            return result;
        }

        /// <summary>
        /// Obter pagamento.
        /// </summary>
        /// <param name="venda">O registro de venda.</param>
        /// <param name="pagamentos">Os pagamentos da venda.</param>
        /// <returns></returns>
        private List<pag> GetPagamento(Venda venda, List<VendaPag> pagamentos)
        {
            // All payments go into one pag group whose vTroco is the sale's change. An empty
            // payment list gives a group with an empty detPag list.
            List<pag> retorno = new List<pag>();
            pag pag = new pag()
            {
                vTroco = venda.ValorTroco,
                detPag = new List<detPag>()
            };

            foreach (VendaPag vendaPag in pagamentos)
            {
                pag.detPag.Add(GetDetPag(venda, vendaPag));
            }
            retorno.Add(pag);
            return retorno;
        }

        /// <summary>
        /// Obter detalhe no pagamento.
        /// </summary>
        /// <param name="pag"></param>
        /// <returns></returns>
        private detPag GetDetPag(Venda venda, VendaPag pag)
        {
            // vPag takes ValorInformado for each payment; the change is declared once, at group
            // level, by GetPagamento.
            detPag retorno = new detPag()
            {
                tPag = GetTipoPagamento(pag.TituloTipoTitulo),
                vPag = pag.ValorInformado, // Valor recebido no pagamento, desconsiderando o troco.
            };

            // The titulo is loaded for every payment, card or not. Its SolicitarDadosCartao flag
            // decides whether the card group is added.
            Titulo titulo = _tituloRepository.GetById(pag.TituloId);

            if (retorno.tPag == FormaPagamento.fpDuplicataMercantil)
            {
                throw new System.Exception("NFC-e não permite pagamento por duplicata mercantil. Verifique o tipo do título e tente novamente.");
            }

            // Verificar se deseja mandar informações do cartão.
            if (titulo.SolicitarDadosCartao)
            {
                // Card data is declared as not integrated. The brand is bcOutros unless the brand
                // control below overrides it.
                card card = new card()
                {
                    tpIntegra = TipoIntegracaoPagamento.TipNaoIntegrado,
                    tBand = BandeiraCartao.bcOutros,
                };
                // An empty authorization code leaves cAut unset rather than sending an empty
                // value.
                if (!string.IsNullOrEmpty(pag.CodigoAutorizacaoCartao))
                {
                    card.cAut = pag.CodigoAutorizacaoCartao;
                }
                if (AppInfo.ConfiguracaoGestor.VendaControleBandeiraCartao)
                {
                    if (!string.IsNullOrEmpty(pag.BandeiraCartaoId))
                    {
                        // The sale's TipoBandeiraNFe is cast by number into BandeiraCartao, so the
                        // two enums must share values. The override needs both the configuration
                        // flag and a brand id on the payment.
                        int tipoBandeiraNFe = (int)pag.TipoBandeiraNFe;
                        card.tBand = (BandeiraCartao)tipoBandeiraNFe;
                    }
                }
                retorno.card = card;
            }

            return retorno;
        }

        /// <summary>
        /// Obter totais dos itens da nota.
        /// </summary>
        /// <param name="venda">O registro de venda.</param>
        /// <param name="itens">Os itens da venda.</param>
        /// <param name="tributacaoANP">Informa se enviará detalhes da tributação da ANP.</param>
        /// <returns></returns>
        private total GetTotal(Venda venda, List<VendaItem> itens, bool tributacaoANP)
        {
            // Totals are summed from the same item fields that GetProduto and the tax builders
            // write into each det, so item and total values agree. Fields the PDV does not fill
            // are set to zero.
            ICMSTot ICMSTot = new ICMSTot()
            {
                vBC = itens.Sum(x => x.NotaFiscalBaseICMS),
                vICMS = itens.Sum(x => x.NotaFiscalValorICMS),
                vBCST = itens.Sum(x => x.NotaFiscalBaseICMSST),
                vST = itens.Sum(x => x.NotaFiscalValorICMSST),
                vPIS = itens.Sum(x => x.NotaFiscalValorPIS),
                vCOFINS = itens.Sum(x => x.NotaFiscalValorCOFINS),
                vFrete = 0,
                vOutro = itens.Sum(x => x.ValorAcrescimo), // Despesas acessórias. Obrigatório a partir 1.0.0
                vDesc = itens.Sum(x => x.TotalDesconto),
                vProd = itens.Sum(x => x.ValorBruto),
                vICMSDeson = 0, // Obrigatório a partir 1.0.0
                vFCPUFDest = 0, // Obrigatório a partir 1.0.0
                vICMSUFDest = 0, // Obrigatório a partir 1.0.0
                vICMSUFRemet = 0, // Obrigatório a partir 1.0.0
                vFCP = 0, // Obrigatório a partir 1.0.0
                vFCPST = 0, // Obrigatório a partir 1.0.0
                vFCPSTRet = 0, // Obrigatório a partir 1.0.0
                vIPIDevol = 0,
                vTotTrib = itens.Sum(x => x.NotaFiscalValorTributos),
                vSeg = 0,
            };
            ICMSTot.vNF = venda.ValorLiquido;
            // vNF is computed from its components and replaces the net sale value assigned on the
            // line before. Example: vProd 100.00, vDesc 10.00, vOutro 5.00 and zero elsewhere give
            // 95.00.
            ICMSTot.vNF = ICMSTot.vProd - ICMSTot.vDesc - ICMSTot.vICMSDeson.GetValueOrDefault() + ICMSTot.vST + ICMSTot.vFCPST.GetValueOrDefault() + ICMSTot.vFrete + ICMSTot.vSeg + ICMSTot.vOutro + ICMSTot.vII + ICMSTot.vIPI + ICMSTot.vIPIDevol.GetValueOrDefault();

            // The monofásico totals are filled only when GetInf saw an ICMS61 item.
            if (tributacaoANP)
            {
                // Só os itens de CST 61, os únicos que levam o grupo monofásico no detalhe.
                var itensMonofasicos = itens.Where(x => x.NotaFiscalCSTICMS.Substring(1) == "61").ToList();
                // Example: two CST 61 items with NotaFiscalValorIcmsMonoRet 3.00 and 2.00 and
                // NotaFiscalQuantidadeBCMonoRet 10 and 5 give 5.00 and 15.
                ICMSTot.vICMSMonoRet = itensMonofasicos.Sum(x => x.NotaFiscalValorIcmsMonoRet);
                ICMSTot.qBCMonoRet = itensMonofasicos.Sum(x => x.NotaFiscalQuantidadeBCMonoRet);
            }
            total total = new total()
            {
                ICMSTot = ICMSTot
            };

            return total;
        }

        /// <summary>
        /// Obter detalhes de ICMS.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ICMSBasico DadosICMS(VendaItem item)
        {
            // Montar o CST do ICMS conforme opções do item.
            string conversao = item.NotaFiscalCSTICMS;
            // NotaFiscalCSTICMS holds the origin digit followed by the CST. Example: "060" gives
            // origin 0 and cst "60". A one-character value leaves an empty cst, which the default
            // case rejects.
            int origemMercadoria = int.Parse(conversao.Substring(0, 1)); // Origem da Mercadoria
            string cst = conversao.Substring(1); // CST informado no produto.
            // Enum.ToObject accepts any digit without checking that OrigemMercadoria defines it.
            OrigemMercadoria origem = (OrigemMercadoria)Enum.ToObject(typeof(OrigemMercadoria), origemMercadoria);

            // Both modalities are parsed before the switch. An unknown NotaFiscalModalidadeBC or
            // NotaFiscalModalidadeBCST therefore throws from Enum.Parse even for CSTs that never
            // use it. Example: modality 3 must match a member named Dbi3 or Dbis3.
            DeterminacaoBaseIcms modBC = (DeterminacaoBaseIcms)Enum.Parse(typeof(DeterminacaoBaseIcms), $"Dbi{item.NotaFiscalModalidadeBC}");
            DeterminacaoBaseIcmsSt modBCST = (DeterminacaoBaseIcmsSt)Enum.Parse(typeof(DeterminacaoBaseIcmsSt), $"Dbis{item.NotaFiscalModalidadeBCST}");

            switch (cst)
            {
                // TributadaIntegralmente
                case "00":
                    return new ICMS00()
                    {
                        CST = Csticms.Cst00,
                        modBC = modBC, // Modalidade de cálculo BC.
                        orig = origem, // Origem da mercadoria.
                        pICMS = item.NotaFiscalAliquotaICMS, // Alíquota do ICMS. 
                        vBC = item.NotaFiscalBaseICMS, // Valor base. 
                        vICMS = item.NotaFiscalValorICMS, // Valor do ICMS.
                    };
                // Trib ICMS com cobrança por substituição tributária.
                case "10":
                    return new ICMS10()
                    {
                        CST = Csticms.Cst10,
                        modBC = modBC,
                        orig = origem,
                        pICMS = item.NotaFiscalAliquotaICMS,
                        vBC = item.NotaFiscalBaseICMS,
                        vICMS = item.NotaFiscalValorICMS,
                        modBCST = modBCST,
                        pMVAST = item.NotaFiscalMVA,
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                    };
                // Tributada com redução de base de cálculo.
                case "20":
                    return new ICMS20()
                    {
                        CST = Csticms.Cst20,
                        modBC = modBC,
                        orig = origem,
                        pICMS = item.NotaFiscalAliquotaICMS, // Alíquota do ICMS.
                        vBC = item.NotaFiscalBaseICMS, // Valor base.
                        vICMS = item.NotaFiscalValorICMS, // Valor do ICMS.
                        pRedBC = item.NotaFiscalReducaoBcIcms,
                    };
                // Isenta ou não tributada e com cobrança do ICMS.
                case "30":
                    return new ICMS30()
                    {
                        CST = Csticms.Cst30,
                        orig = origem,
                        modBCST = modBCST,
                        pMVAST = item.NotaFiscalMVA,
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt,
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                    };
                // Isenta
                case "40":
                    // CSTs 40, 41 and 50 share the ICMS40 class and differ only in the CST value;
                    // only the origin is sent with them.
                    return new ICMS40()
                    {
                        CST = Csticms.Cst40,
                        orig = origem
                    };
                // Não tributada
                case "41":
                    return new ICMS40()
                    {
                        CST = Csticms.Cst41,
                        orig = origem
                    };
                // Suspensão
                case "50":
                    return new ICMS40()
                    {
                        CST = Csticms.Cst50,
                        orig = origem
                    };
                case "51":
                    // CST 51 is sent with the origin only; no base or value fields are filled.
                    return new ICMS51()
                    {
                        CST = Csticms.Cst51,
                        orig = origem,
                    };
                // CST60 – ICMS COBRADO ANTERIORMENTE POR SUBSTITUIÇÃO TRIBUTÁRIA
                case "60":
                    return new ICMS60()
                    {
                        CST = Csticms.Cst60,
                        orig = origem,
                    };
                // ICMS cobrado anteriormente por substituição tributária (substituído) ou por antecipação
                case "61":
                    // qBCMonoRet takes the sale quantity, and the ad rem rate and retained value
                    // come from the item. GetInf detects this class so that GetTotal adds the
                    // monofásico totals.
                    return new ICMS61()
                    {
                        CST = Csticms.Cst61,
                        orig = origem,
                        adRemICMSRet = item.NotaFiscalAliquotaAdRemICMSRet,
                        vICMSMonoRet = item.NotaFiscalValorIcmsMonoRet,
                        qBCMonoRet = item.Quantidade
                    };
                case "70":
                    return new ICMS70()
                    {
                        CST = Csticms.Cst70,
                        modBC = modBC,
                        pRedBC = item.NotaFiscalReducaoBcIcms,
                        orig = origem, // Origem da mercadoria.
                        pICMS = item.NotaFiscalAliquotaICMS, // Alíquota do ICMS. 
                        vBC = item.NotaFiscalBaseICMS, // Valor base. 
                        vICMS = item.NotaFiscalValorICMS, // Valor do ICMS.
                        modBCST = modBCST,
                        pMVAST = item.NotaFiscalMVA.DecimalOuNulo(),
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                    };

                // Outras
                case "90":
                    // Every value goes through DecimalOuNulo. Each modality is attached only when
                    // its matching base comes back with a value, so otherwise the parsed modBC or
                    // modBCST is dropped.
                    ICMS90 oICMS90 = new ICMS90()
                    {
                        CST = Csticms.Cst90,
                        orig = origem,
                        pICMS = item.NotaFiscalAliquotaICMS.DecimalOuNulo(),
                        vBC = item.NotaFiscalBaseICMS.DecimalOuNulo(),
                        vICMS = item.NotaFiscalValorICMS.DecimalOuNulo(),
                        vBCST = item.NotaFiscalBaseICMSST.DecimalOuNulo(),
                        vICMSST = item.NotaFiscalValorICMSST.DecimalOuNulo(),
                        pICMSST = item.NotaFiscalAliquotaICMSST.DecimalOuNulo(),
                        
                        pRedBC = item.NotaFiscalReducaoBcIcms.DecimalOuNulo(),
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                        pMVAST = item.NotaFiscalMVA.DecimalOuNulo(),
                    };

                    if (oICMS90.vBC.HasValue)
                    {
                        oICMS90.modBC = modBC;
                    }

                    if (oICMS90.vBCST.HasValue)
                    {
                        oICMS90.modBCST = modBCST;
                    }

                    return oICMS90;

                default:
                    // Any CST not listed, including three-digit Simples Nacional codes, stops the
                    // whole note build.
                    throw new Exception(string.Format("CST '" + cst + "' inválido."));
            }
        }

        /// <summary>
        /// Obter detalhes de ICMS.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ICMSBasico DadosICMSSN(VendaItem item)
        {
            // Montar o CST do ICMS conforme opções do item.
            string conversao = item.NotaFiscalCSTICMS;
            // The layout matches DadosICMS, but after the origin digit comes a three-digit CSOSN.
            // Example: "0102" gives origin 0 and code "102".
            int origemMercadoria = int.Parse(conversao.Substring(0, 1)); // Origem da Mercadoria
            string cst = conversao.Substring(1); // CST informado no produto.
            OrigemMercadoria origem = (OrigemMercadoria)Enum.ToObject(typeof(OrigemMercadoria), origemMercadoria);

            DeterminacaoBaseIcms modBC = (DeterminacaoBaseIcms)Enum.Parse(typeof(DeterminacaoBaseIcms), $"Dbi{item.NotaFiscalModalidadeBC}");
            DeterminacaoBaseIcmsSt modBCST = (DeterminacaoBaseIcmsSt)Enum.Parse(typeof(DeterminacaoBaseIcmsSt), $"Dbis{item.NotaFiscalModalidadeBCST}");

            switch (cst)
            {
                // Tributada pelo Simples Nacional com permissão de crédito
                case "101":
                    // CSOSN 101 carries the item's credit rate and value. GetInf detects this
                    // class to allow the credit sentence in infAdic.
                    return new ICMSSN101()
                    {
                        CSOSN = Csosnicms.Csosn101,
                        orig = origem,
                        pCredSN = item.PercentualCreditoICMS,
                        vCredICMSSN = item.ValorCreditoICMS,
                    };
                // Tributada pelo Simples Nacional sem permissão de crédito.
                case "102":
                    return new ICMSSN102()
                    {
                        CSOSN = Csosnicms.Csosn102,
                        orig = origem,
                    };
                // Tributada pelo Simples Nacional sem permissão de crédito, e com isenção do ICMS pelo mesmo simples.
                case "103":
                    // Several codes reuse one library class: 102, 103, 300 and 400 use ICMSSN102,
                    // and 203 uses ICMSSN202. Only the CSOSN value differs.
                    return new ICMSSN102()
                    {
                        CSOSN = Csosnicms.Csosn103,
                        orig = origem,
                    };
                // Tributada pelo Simples Nacional com permissão de crédito e com cobrança do ICMS por substituição tributária.
                case "201":
                    return new ICMSSN201()
                    {
                        CSOSN = Csosnicms.Csosn201,
                        orig = origem,
                        pCredSN = item.PercentualCreditoICMS,
                        vCredICMSSN = item.ValorCreditoICMS,
                        modBCST = modBCST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pMVAST = item.NotaFiscalMVA,
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                    };
                // Tributada pelo Simples Nacional sem permissão de crédito e com cobrança do ICMS por substituição tributária.
                case "202":
                    return new ICMSSN202()
                    {
                        CSOSN = Csosnicms.Csosn202,
                        orig = origem,
                        modBCST = modBCST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                        pMVAST = item.NotaFiscalMVA.DecimalOuNulo(),
                    };
                // Tributada pelo Simples Nacional sem permissão de crédito, com isenção do ICMS pelo mesmo simples e com cobrança do ICMS por substituição tributária.
                case "203":
                    return new ICMSSN202()
                    {
                        CSOSN = Csosnicms.Csosn203,
                        orig = origem,
                        modBCST = modBCST,
                        pICMSST = item.NotaFiscalAliquotaICMSST,
                        vBCST = item.NotaFiscalBaseICMSST,
                        vICMSST = item.NotaFiscalValorICMSST,
                        pMVAST = item.NotaFiscalMVA.DecimalOuNulo(),
                        pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo(),
                    };
                // Isenção do ICMS para faixa de receita bruta
                case "300":
                    return new ICMSSN102()
                    {
                        CSOSN = Csosnicms.Csosn300,
                        orig = origem
                    };
                // ICMS cobrado anteriormente por substituição tributária.
                case "400":
                    return new ICMSSN102()
                    {
                        CSOSN = Csosnicms.Csosn400,
                        orig = origem
                    };
                // ICMS cobrado anteriormente por substituição tributária.
                case "500":
                    return new ICMSSN500()
                    {
                        CSOSN = Csosnicms.Csosn500,
                        orig = origem
                    };
                // Operações excepcionais
                case "900":
                    // As with CST 90, each value goes through DecimalOuNulo, and each modality is
                    // set only when its base has a value.
                    ICMSSN900 oICMSSN900 = new ICMSSN900()
                    {
                        CSOSN = Csosnicms.Csosn900,
                        orig = origem
                    };
                    oICMSSN900.pICMS = item.NotaFiscalAliquotaICMS.DecimalOuNulo();
                    oICMSSN900.vBC = item.NotaFiscalBaseICMS.DecimalOuNulo();
                    oICMSSN900.vICMS = item.NotaFiscalValorICMS.DecimalOuNulo();
                    oICMSSN900.vBCST = item.NotaFiscalBaseICMSST.DecimalOuNulo();
                    oICMSSN900.vICMSST = item.NotaFiscalValorICMSST.DecimalOuNulo();
                    oICMSSN900.pICMSST = item.NotaFiscalAliquotaICMSST.DecimalOuNulo();
                    oICMSSN900.pRedBC = item.NotaFiscalReducaoBcIcms.DecimalOuNulo();
                    oICMSSN900.pRedBCST = item.NotaFiscalReducaoBcIcmsSt.DecimalOuNulo();
                    oICMSSN900.pMVAST = item.NotaFiscalMVA.DecimalOuNulo();

                    if (oICMSSN900.vBC.HasValue)
                    {
                        oICMSSN900.modBC = modBC;
                    }

                    if (oICMSSN900.vBCST.HasValue)
                    {
                        oICMSSN900.modBCST = modBCST;
                    }

                    return oICMSSN900;

                // CST 61 is accepted on this path too: with the origin digit, "061" gives "61" and
                // builds the same ICMS61 group as DadosICMS.
                case "61":
                    return new ICMS61()
                    {
                        CST = Csticms.Cst61,
                        orig = origem,
                        adRemICMSRet = item.NotaFiscalAliquotaAdRemICMSRet,
                        vICMSMonoRet = item.NotaFiscalValorIcmsMonoRet,
                        qBCMonoRet = item.Quantidade,
                    };
                default:
                    // A code not listed here stops the note build.
                    throw new Exception(string.Format("CST '" + cst + "' inválido."));
            }
        }

        /// <summary>
        /// Obter posições do PIS.
        /// </summary>
        /// <param name="item">O item da venda.</param>
        /// <returns></returns>
        private PIS DadosPIS(VendaItem item)
        {
            // An empty CST leaves TipoPIS unset. Otherwise the code goes through int.Parse and is
            // converted by number into CSTPIS, so leading zeros do not matter and a non-numeric
            // code throws FormatException.
            PIS pis = new PIS();
            if (!string.IsNullOrEmpty(item.NotaFiscalCSTPIS))
            {
                int cstpis = int.Parse(item.NotaFiscalCSTPIS);
                CSTPIS CSTPIS = (CSTPIS)Enum.ToObject(typeof(CSTPIS), cstpis);

                switch (CSTPIS)
                {
                    // Campo preenchido com valores da venda.
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis01:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis02:
                        // Codes 01 and 02 send base, rate and value from the sale item.
                        pis.TipoPIS = new PISAliq()
                        {
                            CST = CSTPIS,
                            vBC = item.NotaFiscalBasePIS,
                            pPIS = item.NotaFiscalAliquotaPIS,
                            vPIS = item.NotaFiscalValorPIS,
                        };
                        break;

                    // {ST4} - Operação Tributável (Tipo de Tributação do Contribuinte) Alíquota Zero
                    // {ST5} - Operação Tributável (Tipo de Tributação do Contribuinte) Substituição Tributária
                    // {ST6} - Operação Tributável (Tipo de Tributação do Contribuinte) Aliquota Zero
                    // {ST7} - Operação Tributável (Tipo de Tributação do Contribuinte) Isenta da Contribuição
                    // {ST8} - Operação Tributável (Tipo de Tributação do Contribuinte) Sem Incidência da Contribuição
                    // {ST9} - Operação Tributável (Tipo de Tributação do Contribuinte) Com Suspensão da Contribuição
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis04:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis05:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis06:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis07:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis08:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis09:
                        // Codes 04 to 09 carry the CST only, with no values.
                        pis.TipoPIS = new PISNT()
                        {
                            CST = CSTPIS,
                        };
                        break;

                    // Outras operações de saída - Campo preenchido com valores da venda.
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis49:
                        pis.TipoPIS = new PISOutr()
                        {
                            CST = NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTPIS.pis49,
                            vBC = item.NotaFiscalBasePIS,
                            pPIS = item.NotaFiscalAliquotaPIS,
                            vPIS = item.NotaFiscalValorPIS,
                        };
                        break;
                    default:
                        // Any other code becomes PISOutr with the CST as given and zero base, rate
                        // and value. Only 49 keeps the item's own values.
                        pis.TipoPIS = new PISOutr()
                        {
                            CST = CSTPIS,
                            vBC = 0,
                            pPIS = 0,
                            vPIS = 0,
                        };
                        break;
                }
            }
            return pis;
        }

        /// <summary>
        /// Obter posições do COFINS.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private COFINS DadosCOFINS(VendaItem item)
        {
            // Mirrors DadosPIS for COFINS. An empty CST leaves TipoCOFINS unset; 01 and 02 send
            // the item's values, 04 to 09 only the CST, 49 the item's values, and any other code
            // zeros.
            COFINS cofins = new COFINS();
            if (!string.IsNullOrEmpty(item.NotaFiscalCSTCOFINS))
            {
                int cstcofins = int.Parse(item.NotaFiscalCSTCOFINS);
                CSTCOFINS CSTCOFINS = (CSTCOFINS)Enum.ToObject(typeof(CSTCOFINS), cstcofins);

                switch (CSTCOFINS)
                {
                    // Campo preenchido com valores da venda.
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins01:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins02:
                        cofins.TipoCOFINS = new COFINSAliq()
                        {
                            CST = CSTCOFINS,
                            vBC = item.NotaFiscalBaseCOFINS,
                            pCOFINS = item.NotaFiscalAliquotaCOFINS,
                            vCOFINS = item.NotaFiscalValorCOFINS,
                        };
                        break;

                    // {ST4} - Operação Tributável (Tipo de Tributação do Contribuinte) Alíquota Zero
                    // {ST5} - Operação Tributável (Tipo de Tributação do Contribuinte) Substituição Tributária
                    // {ST6} - Operação Tributável (Tipo de Tributação do Contribuinte) Aliquota Zero
                    // {ST7} - Operação Tributável (Tipo de Tributação do Contribuinte) Isenta da Contribuição
                    // {ST8} - Operação Tributável (Tipo de Tributação do Contribuinte) Sem Incidência da Contribuição
                    // {ST9} - Operação Tributável (Tipo de Tributação do Contribuinte) Com Suspensão da Contribuição
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins04:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins05:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins06:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins07:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins08:
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins09:
                        cofins.TipoCOFINS = new COFINSNT()
                        {
                            CST = CSTCOFINS
                        };
                        break;

                    // Outras operações de saída - Campo preenchido com valores da venda.
                    case NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins49:
                        cofins.TipoCOFINS = new COFINSOutr()
                        {
                            CST = NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.CSTCOFINS.cofins49,
                            vBC = item.NotaFiscalBaseCOFINS,
                            pCOFINS = item.NotaFiscalAliquotaCOFINS,
                            vCOFINS = item.NotaFiscalValorCOFINS,
                        };
                        break;
                    default:
                        cofins.TipoCOFINS = new COFINSOutr()
                        {
                            CST = CSTCOFINS,
                            vBC = 0,
                            pCOFINS = 0,
                            vCOFINS = 0
                        };
                        break;
                }
            }
            return cofins;
        }

        /// <summary>
        /// Obter impostos de NF.
        /// </summary>
        /// <returns></returns>
        private imposto GetImposto(int codRegime, VendaItem item)
        {
            // Every item needs an ICMS CST. Without one the message names the product code and
            // description and no note is built.
            if (string.IsNullOrEmpty(item.NotaFiscalCSTICMS))
            {
                throw new System.Exception("O produto '" + item.CodigoProdutoInterno + " - " + item.Descricao + "' não possui CST/ICMS definido");
            }

            // A regime value of 3 takes the CST builder DadosICMS. Any other value takes the CSOSN
            // builder DadosICMSSN, which also accepts CST 61.
            ICMSBasico icmsConfigurado = codRegime == 3 ? DadosICMS(item) : DadosICMSSN(item);

            // The item's vTotTrib is the same NotaFiscalValorTributos that GetTotal and the
            // [TOTAL_TRIBUTOS] text sum.
            return new imposto
            {
                ICMS = new ICMS
                {
                    TipoICMS = icmsConfigurado
                },
                PIS = DadosPIS(item),
                COFINS = DadosCOFINS(item),

                vTotTrib = item.NotaFiscalValorTributos,
            };
        }

        /// <summary>
        /// Obter detalhes sobre o item.
        /// </summary>
        /// <param name="item">O item da venda.</param>
        /// <param name="itens">A lista de itens da venda.</param>
        private det GetDetalhe(VendaItem item, List<VendaItem> itens)
        {
            // The regime is read from AppInfo for each item. nItem comes from the item's
            // Sequencia, the number CarregarMensagemNumeroItem matches against returned messages.
            int regime = (int)AppInfo.Empresa.RegimeTributario;
            return new det
            {
                nItem = item.Sequencia,
                prod = GetProduto(item, itens),
                imposto = GetImposto(regime, item)
            };
        }

        /// <summary>
        /// Obter informações detalhadas sobre o produto.
        /// </summary>
        /// <param name="item">O item da venda.</param>
        /// <param name="itens">A lista com itens da venda.</param>
        /// <returns></returns>
        private prod GetProduto(VendaItem item, List<VendaItem> itens)
        {
            // The fuel group is built only when both the ANP code and description are filled;
            // UFCons is the issuer's UF.
            comb comb = null;
            if (!string.IsNullOrEmpty(item.NotaFiscalCodigoANP) && !string.IsNullOrEmpty(item.NotaFiscalDescricaoANP))
            {
                comb = new comb()
                {
                    cProdANP = item.NotaFiscalCodigoANP,
                    descANP = item.NotaFiscalDescricaoANP,
                    UFCons = AppInfo.Empresa.UF,
                };
                // Condição especial para produto GLP.
                if (item.NotaFiscalCodigoANP == "210203001")
                {
                    // Only this one ANP code also sends the percentage and partida fields from the
                    // item.
                    comb.pGLP = item.NotaFiscalPercentualGlp;
                    comb.pGNn = item.NotaFiscalPercentualGnn;
                    comb.pGNi = item.NotaFiscalPercentualGni;
                    comb.vPart = item.NotaFiscalValorPartida;
                }
            }

            // Only a barcode of exactly 13 characters is sent. Any other length, or no barcode,
            // becomes the literal SEM GTIN for both cEAN and cEANTrib.
            string EAN = !string.IsNullOrEmpty(item.CodigoBarra) && item.CodigoBarra.Length == 13 ? item.CodigoBarra : "SEM GTIN";

            // CFOP goes through int.Parse, so a non-numeric value throws. NCM and CEST lose their
            // dots, and an empty CEST is sent as null.
            prod retorno = new prod
            {
                xProd = item.Descricao.Trim(),
                cEAN = EAN,
                cEANTrib = EAN,
                CFOP = int.Parse(item.NotaFiscalCFOP),
                cProd = item.CodigoProdutoInterno,
                indTot = IndicadorTotal.ValorDoItemCompoeTotalNF,
                NCM = item.NCM.Replace(".", ""),
                qCom = item.Quantidade,
                qTrib = item.Quantidade,
                uCom = item.Unidade,
                uTrib = item.Unidade,
                vDesc = item.TotalDesconto,
                vOutro = item.ValorAcrescimo, // Outras despesas acessorias. Valor total de cada ítem do produto. Obrigatório a partir 1.0.0
                vProd = item.ValorBruto,
                vUnCom = item.ValorUnitario,
                vUnTrib = item.ValorUnitario,
                CEST = string.IsNullOrEmpty(item.CEST) ? null : item.CEST.Replace(".", ""),
                cBenef = item.CodigoBeneficioFiscal?.Trim(),
            };

            // In homologation, the item whose Id matches the first item of the list gets the fixed
            // test description; other items keep theirs.
            if (AppInfo.ConfiguracaoTerminal.AmbienteHomologacao)
            {
                // Indica que é o primeiro produto da venda, alterar as informações do produto.
                if (item.Id == itens.FirstOrDefault().Id)
                {
                    retorno.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }
            }

            if (comb != null)
            {
                // ProdutoEspecifico holds at most the single comb group built above.
                retorno.ProdutoEspecifico = new List<ProdutoEspecifico>()
                        {
                            comb
                        };
            }

            return retorno;
        }

        /// <summary>
        /// Obter detalhes sobre o transporte.
        /// </summary>
        /// <returns></returns>
        private NFe.Classes.Informacoes.Transporte.transp GetTransporte()
        {
            // Every note is declared without freight, matching the zero vFrete in GetTotal.
            return new NFe.Classes.Informacoes.Transporte.transp()
            {
                modFrete = ModalidadeFrete.mfSemFrete
            };
        }

        /// <summary>
        /// Obter detalhes sobre o destinatário.
        /// </summary>
        /// <returns></returns>
        private dest GetDestinatario(Venda venda)
        {
            // Without a customer document the method returns null, and the note has no recipient
            // group.
            dest result = null;

            if (!string.IsNullOrEmpty(venda.ClienteCnpjCpf))
            {
                // The dest constructor takes the authorization version. As for the issuer, the
                // name is replaced by the test text in homologation.
                result = new dest(configuracaoServico.VersaoNFeAutorizacao);
                result.xNome = AppInfo.ConfiguracaoTerminal.AmbienteHomologacao ? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : venda.ClienteNome?.Trim();

                result.enderDest = GetEnderecoDestinatario(venda);

                // The document is tested as a CPF first, then as a CNPJ. A value that passes
                // neither leaves a recipient with name and address but no document.
                if (venda.ClienteCnpjCpf.IsCpf())
                {
                    result.CPF = venda.ClienteCnpjCpf.LetrasNumeros();
                }
                else if (venda.ClienteCnpjCpf.IsCnpj())
                {
                    result.CNPJ = venda.ClienteCnpjCpf.LetrasNumeros();
                }

                // Every identified recipient is declared a non-contributor with an empty IE.
                result.indIEDest = indIEDest.NaoContribuinte;
                result.IE = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Obter o endereço do destinatário.
        /// </summary>
        /// <param name="venda"></param>
        /// <returns></returns>
        private enderDest GetEnderecoDestinatario(Venda venda)
        {
            // The address is built only when the street is filled; the other fields may still be
            // null.
            enderDest result = null;

            if (!string.IsNullOrEmpty(venda.ClienteEndereco))
            {
                // TryParse leaves ibgeCdMunicipio at 0 for an empty or non-numeric code, and cMun
                // is set only for a positive value.
                long.TryParse(venda.ClienteCidadeCodigoIbge, out long ibgeCdMunicipio);
                // Country code and name are fixed, so every recipient address is written as
                // Brazilian.
                result = new enderDest()
                {
                    xLgr = venda.ClienteEndereco?.Trim(),
                    nro = venda.ClienteNumero?.Trim(),
                    xBairro = venda.ClienteBairro?.Trim(),
                    xMun = venda.ClienteCidadeNome?.Trim(),
                    UF = venda.ClienteUf?.Trim(),
                    CEP = venda.ClienteCep?.Trim().LetrasNumeros(),
                    cPais = 1058,
                    xPais = "BRASIL",
                };
                if (ibgeCdMunicipio > 0)
                {
                    result.cMun = ibgeCdMunicipio;
                }
            }
            return result;
        }

        /// <summary>
        /// Obter informações do emitente.
        /// </summary>
        /// <returns></returns>
        private emit GetEmitente()
        {
            // Works on the emitente built during initialization. Each call attaches the address
            // from GetEnderecoEmitente to it.
            emit emit = emitente;
            emit.enderEmit = GetEnderecoEmitente();
            return emit;
        }

        /// <summary>
        /// Obter informações de endereço do emitente.
        /// </summary>
        /// <returns></returns>
        private enderEmit GetEnderecoEmitente()
        {
            // Fills the fixed country code and name on the address built during initialization;
            // cUF and cMunFG in GetIdentificacao read this same address.
            enderEmit enderEmit = enderecoEmitente;
            enderEmit.cPais = 1058;
            enderEmit.xPais = "BRASIL";
            return enderEmit;
        }

        /// <summary>
        /// Obter informações sobre a identificação da NF, dados de emissão.
        /// </summary>
        private ide GetIdentificacao(Venda venda)
        {
            // State and municipality codes come from the issuer address, number and series from
            // the sale, and emission type and environment from configuracaoServico.
            ide result = new ide
            {
                cUF = enderecoEmitente.UF,
                natOp = venda.NotaFiscalNaturezaOperacao,
                mod = DFe.Classes.Flags.ModeloDocumento.NFCe,
                serie = venda.NotaFiscalSerie,
                nNF = long.Parse(venda.NotaFiscalNumero.ToString()),
                tpNF = NFe.Classes.Informacoes.Identificacao.Tipos.TipoNFe.tnSaida,
                cMunFG = enderecoEmitente.cMun,
                tpEmis = configuracaoServico.tpEmis,
                tpImp = TipoImpressao.tiNFCe,
                cNF = venda.NotaFiscalCNF,
                tpAmb = configuracaoServico.tpAmb,
                finNFe = NFe.Classes.Informacoes.Identificacao.Tipos.FinalidadeNFe.fnNormal,
                verProc = "Cybevia NFe 2020",
            };
            // The justification and a contingency time ten minutes ahead are set only when the
            // configured emission type is not normal. InicializarServicoNFe configures teNormal,
            // and GerarDadosContingencia writes its own values later.
            if (result.tpEmis != NFe.Classes.Informacoes.Identificacao.Tipos.TipoEmissao.teNormal)
            {
                result.xJust = "Problemas tecnicos ao emitir o documento fiscal";
                result.dhCont = DateTime.Now.AddMinutes(10);
            }
            // Destination, process, final-consumer and presence indicators are the same for every
            // note: internal operation and an in-person sale to a final consumer.
            result.idDest = DestinoOperacao.doInterna;
            // dhEmi is the local clock at build time, taken before signing and sending.
            result.dhEmi = DateTime.Now;
            result.tpImp = TipoImpressao.tiNFCe;
            result.procEmi = ProcessoEmissao.peAplicativoContribuinte;
            result.indFinal = ConsumidorFinal.cfConsumidorFinal;
            result.indPres = PresencaComprador.pcPresencial;

            return result;

        }

        /// <summary>
        /// Carregar mensagem que informa qual o número do item que deu erro na NF-e.
        /// </summary>
        /// <param name="retornoNFe"></param>
        /// <param name="venda"></param>
        /// <param name="itens"></param>
        /// <returns></returns>
        private string CarregarMensagemNumeroItem(string retornoNFe, Venda venda, List<VendaItem> itens)
        {
            // Looks for an "[nItem:" marker in a returned message and swaps the text from the
            // marker on for the product code and description. Example: "Rejeicao X [nItem:3]" with
            // an item of Sequencia 3 becomes "Rejeicao X " followed by a new line with "Produto:
            // code - description (nItem: 3)".
            int prefixoNItem = retornoNFe.IndexOf("[nItem:");
            // Sendo -1, não foi encontrado nenhum dado que identificasse um número de ítem da venda
            if (prefixoNItem < 0)
            {
                return "";
            }
            // Everything from the marker to the end counts as marker text, so anything after the
            // closing bracket is replaced too.
            string xMotivo = retornoNFe.Substring(prefixoNItem, (retornoNFe.Length - prefixoNItem));
            string[] posI = xMotivo.Split(":".ToCharArray());
            int nItem = -1;
            if (posI.Length >= 1)
            {
                // The part after the first colon, with brackets removed, is parsed; a failed parse
                // leaves nItem at 0.
                int.TryParse(posI[1].Replace("]", ""), out nItem);
            }

            // Foi encontrado um número de ítem, localizar
            if (nItem > 0)
            {
                // An unmatched item number, or no number, returns an empty string instead of the
                // original message.
                VendaItem item = itens.Where(i => i.Sequencia == nItem).Take(1).SingleOrDefault();
                if (item != null)
                {
                    string xMotivoComplemento = string.Format("\nProduto: {0} - {1} (nItem: {2})", item.CodigoProdutoInterno, item.Descricao, nItem);
                    return retornoNFe.Replace(xMotivo, xMotivoComplemento);
                }
            }
            return "";
        }

        /// <summary>
        /// Gravar XML em diretório Local.
        /// </summary>
        private void GravarXmlDiretorioLocal(string chaveAcesso, string cnpj, string XML)
        {
            // The file is named by the access key plus .xml, inside the Autorizados folder for the
            // CNPJ. File.WriteAllText replaces an existing file with the same name. Any error is
            // rethrown with the original message appended.
            try
            {
                // Salvar arquivo XML em um caminho local se não existir pasta.
                string pathXml = Util.GetDiretorioXML(TipoDiretorioXML.Autorizados, cnpj, true);
                string localPathXml = Path.Combine(pathXml, $"{chaveAcesso}.xml");
                File.WriteAllText(localPathXml, XML);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao salvar arquivo XML no diretório local.\nErro: {ex.Message}");
            }
        }

        /// <summary>
        /// Obter indicador de sincronização.
        /// </summary>
        /// <returns></returns>
        private IndicadorSincronizacao GetIndicadorSincronizacao()
        {
            // Maps the PDV setting to the library enum. Any other value throws, and AutorizarNFe
            // catches that and treats it as contingency.
            switch (AppInfo.ConfiguracaoGestor.IndicadorSincronizacaoNotaFiscal)
            {
                case IndicadorSincronizacaoNotaFiscalEnumPDV.Sincrono:
                    return IndicadorSincronizacao.Sincrono;

                case IndicadorSincronizacaoNotaFiscalEnumPDV.Assincrono:
                    return IndicadorSincronizacao.Assincrono;

                default:
                    throw new Exception("Indicador de sincronização não informado.");
            }
        }

        /// <summary>
        /// Comando responsável por definir os dados relacionados a contingência.
        /// </summary>
        private NFe.Classes.NFe GerarDadosContingencia(NFe.Classes.NFe nfe, ConfiguracaoServico cfgServico)
        {
            // Changes the NFe passed in and returns the same instance. AutorizarNFe then reads the
            // key and XML from that changed nfe.
            nfe.infNFe.ide.tpEmis = NFe.Classes.Informacoes.Identificacao.Tipos.TipoEmissao.teOffLine;
            nfe.infNFe.ide.xJust = "SEM CONEXÃO COM WEBSERVICE";
            nfe.infNFe.ide.dhCont = DateTime.Now;

            // Re-signing is required because tpEmis, xJust and dhCont inside infNFe were altered
            // after the first signature. The new key goes into the QR code too.
            nfe.Assina(cfgServico);
            // Only qrCode is rebuilt; urlChave keeps the value from the first build.
            if (nfe.infNFeSupl != null)
            {
                nfe.infNFeSupl.qrCode = ExtinfNFeSupl.ObterUrlQrCode(nfe.infNFeSupl, nfe, VersaoQrCode.QrCodeVersao2, AppInfo.ConfiguracaoGestor.CSC_ID, AppInfo.ConfiguracaoGestor.CSC_Numero);
            }

            return nfe;
        }
        #endregion
    }
}
