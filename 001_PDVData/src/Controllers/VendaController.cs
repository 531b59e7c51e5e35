/*
 * Drives a sale through payment, finalization and fiscal-invoice preparation, updating both the
 * caller's Venda and VendaItem objects and the database through the repositories. Most writing
 * methods open a transaction on Conexao.GetConexaoMov() and commit only as their last step. An
 * exception thrown earlier leaves the using block, which disposes the transaction uncommitted.
 * GerarDadosNotaFiscal reads settings from AppInfo.Terminal and AppInfo.ConfiguracaoGestor, then
 * fills per-item tax data: ICMS is computed before PIS/COFINS, because the PIS/COFINS base may
 * subtract the ICMS value. AtualizarClienteVenda, EstornarPagamentos and
 * AtualizarDescontoAcrescimo open no transaction of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDV.Data.Core;
using PDV.Data.Domain;
using PDV.Data.Domain.Fiscal;
using PDV.Data.Repository;
using PDV.Data.Utils;
using PDV.Domain.Fiscal;
using PDV.Domain.Vendas;
using RegraFiscal = PDV.Data.Domain.Fiscal.RegraFiscal;
using TributoTipoMovSai = PDV.Data.Domain.Fiscal.TributoTipoMovSai;

namespace PDV.Data.Controllers
{
    public class VendaController
    {
        /// <summary>
        /// Each controller instance constructs its own repositories; none is passed in.
        /// </summary>
        private readonly ProdutoRepository _produtoRepository = new ProdutoRepository();
        private readonly VendaRepository _vendaRepository = new VendaRepository();
        private readonly VendaPagRepository _vendaPagRepository = new VendaPagRepository();
        private readonly VendaItemRepository _vendaItemRepository = new VendaItemRepository();
        private readonly PDVTerminalRepository _terminalRepository = new PDVTerminalRepository();
        private readonly TributoRepository _tributoRepository = new TributoRepository();
        private readonly TipoMovimentacaoRepository _tipoMovimentacaoRepository = new TipoMovimentacaoRepository();
        private readonly TributoTipoMovRepository _tributoTipoMovRepository = new TributoTipoMovRepository();
        private readonly RegraFiscalRepository _regraFiscalRepository = new RegraFiscalRepository();
        private readonly NCMRepository _ncmRepository = new NCMRepository();
        private readonly CidadeRepository _cidadeRepository = new CidadeRepository();
        private readonly PessoaRepository _pessoaRepository = new PessoaRepository();

        /// <summary>
        /// Validates the payment, stores it with the next sequence number, and adds its amounts to
        /// the sale's running totals. A null pagamento skips all of this and just commits an empty
        /// transaction. When pagamento is not null, venda must be non-null as well.
        /// </summary>
        public void RegistrarPagamento(VendaPag pagamento, Venda venda)
        {
            using (var transaction = Conexao.GetConexaoMov().BeginTransaction())
            {
                if (pagamento != null)
                {
                    // Any of these three throws before anything is written, so the transaction is
                    // disposed without commit.
                    if (string.IsNullOrEmpty(pagamento.VendaId))
                        throw new Exception("Código da venda não informado");

                    if (string.IsNullOrEmpty(pagamento.FuncionarioId))
                        throw new Exception("Código do funcionario não informado");

                    if (string.IsNullOrEmpty(pagamento.TituloId))
                        throw new Exception("Título do pagamento não informado");


                    //Obter a sequencia
                    var sequencia = _vendaPagRepository.ObterUltimaSequencia(pagamento.VendaId);
                    // For example, a last stored sequence of 2 gives this payment Sequencia 3.
                    pagamento.Sequencia = sequencia + 1;
                    _vendaPagRepository.Create(pagamento);

                    // The totals are accumulated on the caller's Venda and written back whole. The
                    // object must therefore carry the stored totals before the call, or the saved
                    // sums drift from the payment rows.
                    venda.ValorPago += pagamento.ValorPago;
                    venda.ValorInformado += pagamento.ValorInformado;
                    _vendaRepository.AtualizarValoresPagos(venda);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Copies a snapshot of the customer's fields onto the sale and saves it. A null cliente
        /// throws NullReferenceException on the first assignment.
        /// </summary>
        public void AtualizarClienteVenda(Pessoa cliente, Venda venda)
        {
            venda.ClienteId = cliente.Id;
            venda.ClienteBairro = cliente.Bairro;
            venda.ClienteCep = cliente.CEP;
            venda.ClienteCnpjCpf = cliente.CnpjCpf;
            venda.ClienteEndereco = cliente.Logradouro;
            venda.ClienteIeRg = cliente.IeRg;
            venda.ClienteNome = cliente.RazaoSocial;
            venda.ClienteNumero = cliente.Numero;
            venda.ClienteTipoPessoa = cliente.TipoPessoa;
            venda.ClienteUf = cliente.UF;

            // The city fields change only when the customer has a CidadeId and that city is found.
            // Otherwise the sale keeps whatever city data it already had.
            if (!string.IsNullOrEmpty(cliente.CidadeId))
            {
                var cidade = _cidadeRepository.GetById(cliente.CidadeId);
                if (cidade != null)
                {
                    venda.ClienteCidadeCodigoIbge = cidade.CodigoIbge;
                    venda.ClienteCidadeNome = cidade.Nome;
                    venda.ClienteCidadeId = cliente.CidadeId;
                }
            }

            _vendaRepository.AtualizarDadosConsumidor(venda);
        }

        /// <summary>
        /// Reverses RegistrarPagamento: deletes the row and subtracts its amounts from the sale's
        /// totals. A null pagamento does nothing and opens no transaction. The remaining payments
        /// keep their Sequencia values; nothing is renumbered.
        /// </summary>
        public void RemoverPagamentoSelecinado(Venda venda, VendaPag pagamento)
        {
            if (pagamento != null)
            {
                using (var transaction = Conexao.GetConexaoMov().BeginTransaction())
                {
                    _vendaPagRepository.Delete(pagamento.Id);

                    venda.ValorPago -= pagamento.ValorPago;
                    venda.ValorInformado -= pagamento.ValorInformado;
                    _vendaRepository.AtualizarValoresPagos(venda);

                    transaction.Commit();
                }
            }
        }

        public void SalvarDadosNotaFiscal(Venda venda)
        {
            using (var transaction = Conexao.GetConexaoMov().BeginTransaction())
            {
                _vendaRepository.AtualizarDadosNotaFiscal(venda);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Spreads the sale-level discount and surcharge over the items in proportion to each
        /// item's share of ValorBruto. It then marks the sale as invoiced, stamps the date and
        /// time, derives the change, and saves everything in one transaction. It returns the same
        /// Venda instance it received.
        /// </summary>
        public Venda FinalizarVenda(Venda venda, List<VendaItem> listaItens)
        {
            using (var transaction = Conexao.GetConexaoMov().BeginTransaction())
            {
                //Atualizar acréscimos e descontos
                if (venda.ValorDesconto > 0 || venda.ValorAcrescimo > 0)
                {
                    decimal somaDescontos = 0;
                    decimal somaAcrescimos = 0;

                    //Calcular percentual rateio em cada item                    
                    foreach (var item in listaItens)
                    {
                        // The share is rounded to two decimals before use. A ValorBruto of zero
                        // makes this decimal division throw DivideByZeroException.
                        decimal percentualRateio = Util.Valor((item.ValorLiquido * 100) / venda.ValorBruto, 2);

                        if (venda.ValorDesconto > 0)
                            item.DescontoVenda = Util.Valor((venda.ValorDesconto * percentualRateio) / 100, 2);

                        if (venda.ValorAcrescimo > 0)
                            item.ValorAcrescimo = Util.Valor((venda.ValorAcrescimo * percentualRateio) / 100, 2);

                        somaDescontos += item.DescontoVenda;
                        somaAcrescimos += item.ValorAcrescimo;

                        decimal ultimoDesconto = 0;
                        decimal ultimoAcrescimo = 0;

                        // The list's last element absorbs the rounding remainder, which can be
                        // positive or negative. Example: three items of 10.00 each, ValorBruto
                        // 30.00 and discount 1.00. Each share is 33.33%, giving 0.33 per item and
                        // 0.99 in total, so the last item gets 0.01 more and ends at 0.34.
                        if (item == listaItens.Last())
                        {
                            ultimoDesconto = venda.ValorDesconto - somaDescontos;
                            ultimoAcrescimo = venda.ValorAcrescimo - somaAcrescimos;
                            item.DescontoVenda += ultimoDesconto;
                            item.ValorAcrescimo += ultimoAcrescimo;
                        }

                        // ValorLiquido is recomputed only after it has served as this item's
                        // rateio weight above, so the weights always use the values from before
                        // finalization.
                        item.ValorLiquido = item.ValorBruto - item.TotalDesconto + item.ValorAcrescimo;

                        _vendaItemRepository.AtualizarValoresItem(item);
                    }
                }

                // Sums ValorBruto over every element of listaItens; the loop does not look at
                // Cancelado.
                venda.ValorProdutos = listaItens.Sum(x => x.ValorBruto);
                venda.Situacao = PDV.Domain.Enum.SituacaoVendaPDV.Faturado;
                venda.DataFaturamento = DateTime.Today;
                // ToShortTimeString formats with the current culture, so the stored text depends
                // on the machine's regional settings.
                venda.HoraFaturamento = DateTime.Now.ToShortTimeString();

                //Atualizar valor de troco
                var troco = venda.ValorInformado - venda.ValorLiquido;
                // Example: informado 50.00 and liquido 42.30 give a troco of 7.70. When the result
                // is zero or negative, ValorTroco keeps whatever value it already had.
                if (troco > 0)
                    venda.ValorTroco = troco;

                _vendaRepository.AtualizarVenda(venda);

                transaction.Commit();
                return venda;
            }
        }

        /// <summary>
        /// Assigns the invoice number, random CNF, series and nature of operation on the Venda
        /// object only. No line in this method saves the Venda itself; SalvarDadosNotaFiscal is the
        /// method here that passes it to AtualizarDadosNotaFiscal. The items, however, are written
        /// one by one inside GerarDadosNotaFiscalItem.
        /// </summary>
        public void GerarDadosNotaFiscal(Venda venda, List<VendaItem> listaItens)
        {
            using (var transaction = Conexao.GetConexaoMov().BeginTransaction())
            {
                venda.NotaFiscalNumero = GerarNumeroNFe();
                venda.NotaFiscalCNF = GerarNumeroCNF();
                venda.NotaFiscalSerie = AppInfo.Terminal.SerieFiscalSerie;

                //Obter tipo movimentação
                var tipoMovimentacao = _tipoMovimentacaoRepository.GetByCodigoInterno(AppInfo.ConfiguracaoGestor.TipoMovimentacaoPadraoPDVId);
                // The lookup uses the default PDV movement-type code from the gestor
                // configuration. Without a match, no item is touched.
                if (tipoMovimentacao == null)
                    throw new Exception($"Tipo de movimentação não encontrado.");

                venda.NotaFiscalNaturezaOperacao = tipoMovimentacao.NFeNaturezaOperacao;
                venda.NotaFiscalInfoContribuinte = AppInfo.ConfiguracaoGestor.MensagemFiscalPadrao;
                venda.NotaFiscalSerieFiscalId = AppInfo.Terminal.SerieFiscalId;

                GerarDadosNotaFiscalItem(listaItens, tipoMovimentacao);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Uses two passes. The first numbers only non-cancelled items from 1 without gaps: for
        /// items A, B (cancelled) and C, A gets 1 and C gets 2, while B keeps its old Sequencia.
        /// The second pass fills and saves the fiscal data for those same items. A missing product
        /// or tax setup throws, and the caller's transaction is then left uncommitted.
        /// </summary>
        private void GerarDadosNotaFiscalItem(List<VendaItem> listaItens, TipoMovimentacao tipoMovimentacao)
        {
            var seq = 1;
            foreach (var item in listaItens)
            {
                if (item.Cancelado)
                    continue;

                item.Sequencia = seq;
                seq++;
            }

            foreach (var item in listaItens)
            {
                if (item.Cancelado)
                    continue;

                var produto = _produtoRepository.GetById(item.CodigoProduto);
                if (produto == null)
                    throw new ApplicationException("Produto não encontrado");

                // The tax setup is chosen by the pair of the item's TributoId and the movement
                // type, so one product can be taxed differently under another movement type.
                var tributo = _tributoTipoMovRepository.GetTributoTipoMov(item.TributoId, tipoMovimentacao.Id);
                if (tributo == null)
                    throw new ApplicationException($"Tributação não encontrada para o produto {produto.Descricao}");

                item.NotaFiscalCFOP = tributo.CFOP;
                item.NotaFiscalCSTICMS = tributo.CSTICMS;
                item.NotaFiscalCSTPIS = tributo.CSTPIS;
                item.NotaFiscalCSTCOFINS = tributo.CSTCOFINS;
                item.NotaFiscalCodigoANP = produto.CodigoANP;
                item.NotaFiscalDescricaoANP = produto.DescricaoANP;
                item.NotaFiscalModalidadeBC = produto.ModalidadeBC;
                item.NotaFiscalModalidadeBCST = produto.ModalidadeBCST;
                item.NotaFiscalPesoBruto = produto.PesoBruto;
                item.NotaFiscalPesoLiquido = produto.PesoLiquido;
                item.NotaFiscalAliquotaInterna = produto.AliquotaInterna;
                item.NotaFiscalPercentualGlp = produto.PercentualGlp;
                item.NotaFiscalPercentualGnn = produto.PercentualGnn;
                item.NotaFiscalPercentualGni = produto.PercentualGni;
                item.NotaFiscalValorPartida = produto.ValorPartida;
                item.NotaFiscalAliquotaAdRemICMSRet = produto.AliquotaAdRemICMSRet;
                item.NotaFiscalMVA = produto.PercentualMVA;
                item.NotaFiscalAliquotaICMS = tributo.AliquotaICMS;
                item.NotaFiscalAliquotaICMSInterestadual = tributo.AliquotaICMSInterestadual;

                // The order matters: RecalculaPISCOFINS may subtract NotaFiscalValorICMS, which is
                // set inside GerarDadosICMS.
                GerarDadosICMS(tributo, item, produto);
                GerarDadosPISCOFINS(tributo, item, produto);

                //Calcular ICMS mono retenção
                item.NotaFiscalAliquotaAdRemICMSRet = produto.AliquotaAdRemICMSRet;
                // Alíquota ad rem: valor por unidade, aplicado sobre a quantidade.
                item.NotaFiscalValorIcmsMonoRet = Util.Valor(item.Quantidade * item.NotaFiscalAliquotaAdRemICMSRet, 2, true);
                // The monophase ICMS base is the quantity itself, not a money amount.
                item.NotaFiscalQuantidadeBCMonoRet = item.Quantidade;

                //Calcular valores dos tributos conforme NCM
                item.NotaFiscalValorTributos = 0;
                // Fills the approximate tax-burden estimate from the NCM percentages. Each share
                // is rounded separately and then summed. Example: ValorLiquido 100.00 with federal
                // 13.45%, state 18% and municipal 0% gives 13.45 + 18.00 + 0.00 = 31.45. When the
                // NCM is not found, the value stays 0.
                var ncm = _ncmRepository.GetByCodigo(item.NCM);
                if (ncm != null)
                {
                    var vFed = Util.Valor(item.ValorLiquido * ncm.ImpFederal / 100, 2, true);
                    var vEst = Util.Valor(item.ValorLiquido * ncm.ImpEstadual / 100, 2, true);
                    var vMun = Util.Valor(item.ValorLiquido * ncm.ImpMunicipal / 100, 2, true);
                    item.NotaFiscalValorTributos = vFed + vEst + vMun;
                }

                _vendaItemRepository.AtualizarDadosNFe(item);
            }
        }

        /// <summary>
        /// Chooses the PIS and COFINS rates and then recomputes the bases and values. For CST "02"
        /// the product's differentiated rate wins when it is above zero; otherwise the tax setup's
        /// rate is used. Every other CST takes the global rate from the gestor configuration, and
        /// RecalculaPISCOFINS later zeroes it for CSTs outside 01 to 03.
        /// </summary>
        private void GerarDadosPISCOFINS(TributoTipoMovSai tributo, VendaItem item, Produto produto)
        {
            //Atualizar aliquotas PIS/COFINS se os CST exigirem
            if (item.NotaFiscalCSTPIS == "02")
            {
                if (produto.AliqPisDif > 0)
                    item.NotaFiscalAliquotaPIS = produto.AliqPisDif;
                else
                    item.NotaFiscalAliquotaPIS = tributo.AliquotaPISDIF;
            }
            else
            {
                item.NotaFiscalAliquotaPIS = AppInfo.ConfiguracaoGestor.AliquotaPIS;
            }

            if (item.NotaFiscalCSTCOFINS == "02")
            {
                if (produto.AliqCofinsDif > 0)
                    item.NotaFiscalAliquotaCOFINS = produto.AliqCofinsDif;
                else
                    item.NotaFiscalAliquotaCOFINS = tributo.AliquotaCOFINSDIF;
            }
            else
            {
                item.NotaFiscalAliquotaCOFINS = AppInfo.ConfiguracaoGestor.AliquotaCOFINS;
            }

            //Recalcular valores que usam as aliquotas
            var regra = _regraFiscalRepository.GetById(tributo.PISCOFINSRegraFiscalId);
            this.RecalculaPISCOFINS(item, regra);
        }

        /// <summary>
        /// CST 01 and 02 use a percentage of the value: liquido 100.00, ICMS 18.00, rule deducting
        /// ICMS and a rate of 1.65 give a base of 82.00 and 1.353, rounded to 1.35. CST 03 leaves
        /// the base at 0 and applies the rate to the quantity. Any other CST, null included, zeroes
        /// the base, the rate and the value.
        /// </summary>
        private void RecalculaPISCOFINS(VendaItem item, RegraFiscal regra)
        {
            switch (item.NotaFiscalCSTPIS)
            {
                case "01":
                case "02":
                    item.NotaFiscalBasePIS = item.ValorLiquido;
                    if (regra != null)
                        if (regra.DescontarIcmsBasePisCofins)
                            item.NotaFiscalBasePIS -= item.NotaFiscalValorICMS;
                    item.NotaFiscalValorPIS = Util.Valor(item.NotaFiscalBasePIS * item.NotaFiscalAliquotaPIS / 100, 2, true);
                    break;
                case "03":
                    item.NotaFiscalBasePIS = 0;
                    item.NotaFiscalValorPIS = Util.Valor(item.Quantidade * item.NotaFiscalAliquotaPIS / 100, 2, true);
                    break;
                default:
                    item.NotaFiscalBasePIS = 0;
                    item.NotaFiscalAliquotaPIS = 0;
                    item.NotaFiscalValorPIS = 0;
                    break;
            }

            switch (item.NotaFiscalCSTCOFINS)
            {
                case "01":
                case "02":
                    item.NotaFiscalBaseCOFINS = item.ValorLiquido;
                    if (regra != null)
                        if (regra.DescontarIcmsBasePisCofins)
                            item.NotaFiscalBaseCOFINS -= item.NotaFiscalValorICMS;
                    item.NotaFiscalValorCOFINS = Util.Valor(item.NotaFiscalBaseCOFINS * item.NotaFiscalAliquotaCOFINS / 100, 2, true);
                    break;
                case "03":
                    item.NotaFiscalBaseCOFINS = 0;
                    item.NotaFiscalValorCOFINS = Util.Valor(item.Quantidade * item.NotaFiscalAliquotaCOFINS / 100, 2, true);
                    break;
                default:
                    item.NotaFiscalBaseCOFINS = 0;
                    item.NotaFiscalAliquotaCOFINS = 0;
                    item.NotaFiscalValorCOFINS = 0;
                    break;
            }
        }

        /// <summary>
        /// Decides which ICMS parts apply, then computes the own ICMS, ICMS-ST and ICMS credit on
        /// the item. A linked fiscal rule supplies the flags, with the reductions driven by the tax
        /// setup's percentages. Without a rule, the CST code decides.
        /// </summary>
        private void GerarDadosICMS(TributoTipoMovSai tributo, VendaItem item, Produto produto)
        {
            var gerarIcms = false;
            var gerarIcmsSt = false;
            var gerarCIcms = false;
            var gerarPartilhaIcms = false;
            var gerarReducaoBcIcms = false;
            var gerarReducaoBcIcmsSt = false;
            var ocultarAliquota = false;
            var gerarInfoBeneficioFiscal = false;

            if (!string.IsNullOrEmpty(tributo.ICMSRegraFiscalId))
            {
                var regra = _regraFiscalRepository.GetById(tributo.ICMSRegraFiscalId);
                if (regra == null)
                    throw new ApplicationException("Regra fiscal não encontrada");

                gerarIcms = regra.GerarIcms;
                gerarIcmsSt = regra.GerarIcmsSt;
                gerarCIcms = regra.GerarCreditoIcms;
                gerarPartilhaIcms = regra.GerarPartilhaIcms;
                ocultarAliquota = regra.OcultarAliquotasNf;
                gerarReducaoBcIcms = tributo.ReducaoBCICMS > 0;
                gerarReducaoBcIcmsSt = tributo.ReducaoBCICMSST > 0;
                gerarInfoBeneficioFiscal = regra.InformarBeneficioFiscal;

            }
            else
            {
                // The first character of the CST is dropped before matching, so "000" selects case
                // "00" and "0101" selects case "101". An empty CST makes Substring throw
                // ArgumentOutOfRangeException, and any unlisted code throws ApplicationException.
                switch (item.NotaFiscalCSTICMS.Substring(1))
                {
                    case "00":
                        gerarIcms = true;
                        break;
                    case "10":
                        gerarIcms = true;
                        gerarIcmsSt = true;
                        gerarReducaoBcIcmsSt = true;
                        break;
                    case "20":
                        gerarIcms = true;
                        gerarReducaoBcIcms = true;
                        break;
                    case "30":
                        gerarIcmsSt = true;
                        gerarReducaoBcIcmsSt = true;
                        break;
                    case "70":
                        gerarIcms = true;
                        gerarIcmsSt = true;
                        gerarReducaoBcIcms = true;
                        gerarReducaoBcIcmsSt = true;
                        break;
                    case "101":
                        gerarCIcms = true;
                        break;
                    case "201":
                        gerarIcmsSt = true;
                        gerarCIcms = true;
                        break;
                    case "202":
                        gerarIcmsSt = true;
                        break;
                    case "203":
                        gerarIcmsSt = true;
                        break;
                    default:
                        throw new ApplicationException($"CST ICMS não definido");
                }
            }

            // The reduced base is also the starting point for ST below, even when own ICMS is not
            // generated. Example: 100.00 with a 20% reduction becomes 100.00 - 20.00 = 80.00.
            var baseIcms = item.ValorLiquido;
            if (gerarReducaoBcIcms)
            {
                if (tributo.ReducaoBCICMS > 0)
                {
                    baseIcms -= Util.Valor(baseIcms * tributo.ReducaoBCICMS / 100, 2);
                }
            }

            // The ICMS base and value are assigned only when gerarIcms is true; otherwise the item
            // keeps its previous NotaFiscalValorICMS.
            if (gerarIcms)
            {
                item.NotaFiscalBaseICMS = baseIcms;
                if (gerarReducaoBcIcms)
                    if (tributo.ReducaoBCICMS > 0)
                        item.NotaFiscalReducaoBcIcms = tributo.ReducaoBCICMS;

                item.NotaFiscalValorICMS = Util.Valor(item.NotaFiscalBaseICMS * item.NotaFiscalAliquotaICMS / 100, 2);
            }

            if (gerarIcmsSt)
            {
                // Only the MVA modality is computed; any other modality throws. Example: base
                // 100.00, MVA 40, internal rate 12 and destination rate 18. The own ICMS is 12.00
                // and the ST base is 140.00, so ST = 140.00 × 0.18 - 12.00 = 13.20.
                if (item.NotaFiscalModalidadeBCST == PDV.Domain.Enum.ModalidadeBCSTPDV.MargemValorAgregado)
                {
                    item.NotaFiscalAliquotaICMSST = tributo.AliquotaICMSInternaUFDestino;
                    if (item.NotaFiscalAliquotaICMSST <= 0)
                        throw new ApplicationException("A alíquota de ICMS do destino deve ser maior que zero, verifique no cadastro do tributo relacionado ao produto.");

                    // Despite its name, this holds the ICMS amount of the own operation at the tax
                    // setup's rate, which is deducted from the gross ST.
                    var aliqInterna = Util.Valor((baseIcms * (tributo.AliquotaICMS / 100)), 2);
                    item.NotaFiscalBaseICMSST = Util.Valor(baseIcms * (1 + item.NotaFiscalMVA / 100), 2);
                    if (gerarReducaoBcIcmsSt)
                    {
                        if (tributo.ReducaoBCICMSST > 0)
                        {
                            item.NotaFiscalReducaoBcIcmsSt = tributo.ReducaoBCICMSST;
                            // Example: an ST base of 140.00 with a 10% reduction becomes 140.00 -
                            // 14.00 = 126.00.
                            item.NotaFiscalBaseICMSST -= Util.Valor(item.NotaFiscalBaseICMSST * (tributo.ReducaoBCICMSST / 100), 2);
                        }
                    }

                    item.NotaFiscalValorICMSST = Util.Valor(item.NotaFiscalBaseICMSST * (item.NotaFiscalAliquotaICMSST / 100) - aliqInterna, 2);

                }
                else
                {
                    throw new ApplicationException("Modalidade ST não implementada para cálculo, consulte o suporte técnico.");
                }
            }

            if (gerarCIcms)
            {
                item.PercentualCreditoICMS = AppInfo.ConfiguracaoGestor.CreditoICMSAliquota;
                // Example: liquido 100.00 at a configured credit rate of 2.5 gives 2.50.
                item.ValorCreditoICMS = Util.Valor((item.ValorLiquido * AppInfo.ConfiguracaoGestor.CreditoICMSAliquota) / 100, 2);
            }

            if (gerarInfoBeneficioFiscal)
            {
                item.CodigoBeneficioFiscal = produto.CodigoBeneficioFiscal;
            }
        }

        /// <summary>
        /// Takes the last stored NF-e number and adds 1. When the repository returns 0, the
        /// terminal's starting number is used instead, so a start of 1000 yields 1001 and a last
        /// number of 1050 yields 1051. The result is never null.
        /// </summary>
        private int? GerarNumeroNFe()
        {
            var ultimoNumero = 0;
            ultimoNumero = _vendaRepository.GetUltimoNumeroNFe();
            if (ultimoNumero == 0)
            {
                ultimoNumero = AppInfo.Terminal.SerieFiscalNumeroInicial;
            }
            ultimoNumero++;

            return ultimoNumero;
        }

        private string GerarNumeroCNF()
        {
            var rnd = new Random();
            // Random.Next excludes its upper bound, so the code is an eight-digit value from
            // 11111111 to 99999998.
            var cnf = rnd.Next(11111111, 99999999);
            return cnf.ToString();
        }

        public IEnumerable<VendaPag> GetAllPagamentosByVendaId(string vendaId)
        {
            return _vendaPagRepository.GetAllPagamentosByVendaId(vendaId);
        }

        /// <summary>
        /// Deletes every payment of the sale and zeroes its paid and informed totals. A null venda
        /// throws before anything is deleted.
        /// </summary>
        public void EstornarPagamentos(Venda venda)
        {
            if (venda == null)
                throw new ApplicationException("Venda não informada");

            _vendaPagRepository.ExcluirPagamentos(venda.Id);

            venda.ValorPago = 0;
            venda.ValorInformado = 0;
            _vendaRepository.AtualizarValoresPagos(venda);
        }

        public void AtualizarDescontoAcrescimo(Venda venda)
        {            
            _vendaRepository.AtualizarDescontoAcrescimo(venda);
        }
    }
}
