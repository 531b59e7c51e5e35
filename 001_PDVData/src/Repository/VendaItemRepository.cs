/*
 * Writes and reads sale line items in the venda_item table on the connection from
 * Conexao.GetConexaoMov, with Dapper binding VendaItem properties to SQL parameters by name.
 * RegistrarItem inserts an item first. AtualizarValoresItem, AtualizarDadosNFe and CancelarItem
 * then update that row by its Id, so they can only succeed after the insert. GetAllItensByVendaId
 * reads all rows of one sale back, including the nf_* fiscal columns. Every write that runs checks
 * the affected-row count and throws ApplicationException when nothing changed.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDV.Data.Repository
{
    public class VendaItemRepository
    {
        /// <summary>
        /// Inserts a new line. A null item is ignored without error. A non-null item must carry
        /// CodigoVenda and CodigoProduto, and both are checked before any connection is opened.
        /// </summary>
        public void RegistrarItem(VendaItem item)
        {
            if (item != null)
            {
                // Validation failures throw a plain Exception, while failed writes below throw
                // ApplicationException.
                if (string.IsNullOrEmpty(item.CodigoVenda))
                    throw new Exception("Código da venda não informado");

                if (string.IsNullOrEmpty(item.CodigoProduto))
                    throw new Exception("Código do produto não informado");

                var conn = Conexao.GetConexaoMov();

                // Property names differ from column names here: CodigoVenda fills venda_id,
                // CodigoProduto fills produto_id and CodigoUnidade fills unidade_id. The nf_*
                // columns are not part of the insert; among the methods here, only
                // AtualizarDadosNFe sets them.
                const string sql = @"INSERT INTO venda_item (id, venda_id, produto_id, unidade_id, sequencia, unidade, quantidade, descricao, valor_unitario, valor_desconto, desconto_venda,
                                                    valor_acrescimo, valor_bruto, valor_liquido, cancelado, tipo_preco, ncm, cest, tributo_id, codigo_produto_interno, codigo_barra) 
                                            VALUES (@Id, @CodigoVenda, @CodigoProduto, @CodigoUnidade, @Sequencia, @Unidade, @Quantidade, @Descricao, @ValorUnitario, @ValorDesconto, @DescontoVenda,
                                                    @ValorAcrescimo, @ValorBruto, @ValorLiquido, @Cancelado, @TipoPreco, @NCM, @CEST, @TributoId, @CodigoProdutoInterno, @CodigoBarra)";

                // Execute returns the number of affected rows, so 0 means the insert stored
                // nothing.
                if (conn.Execute(sql, item) == 0)
                    throw new ApplicationException("Ocorreu um erro inesperado ao tentar salvar o item no bando de dados");
            }
        }

        /// <summary>
        /// Rewrites only the discount, sale discount, surcharge and net value of an existing line.
        /// Quantity, unit price and gross value keep their inserted values. A null item does
        /// nothing.
        /// </summary>
        public void AtualizarValoresItem(VendaItem item)
        {
            if (item != null)
            {
                var conn = Conexao.GetConexaoMov();
                const string sql = @"
                    UPDATE venda_item
                    SET 
                        valor_desconto = @ValorDesconto,
                        desconto_venda = @DescontoVenda,
                        valor_acrescimo = @ValorAcrescimo,
                        valor_liquido = @ValorLiquido
                        WHERE venda_item.id = @Id
                    ";

                // Zero affected rows means no venda_item has this Id, for example when the item
                // was never registered. The message names the item by its Descricao.
                if (conn.Execute(sql, item) == 0)
                    throw new ApplicationException("Ocorreu um erro inesperado ao tentar atualizar os valores do item: " + item.Descricao);
            }
        }

        /// <summary>
        /// Stores the fiscal figures of the line, matching the row by Id. Like
        /// AtualizarValoresItem, it ignores a null item and throws when no row matches.
        /// </summary>
        public void AtualizarDadosNFe(VendaItem item)
        {
            if (item != null)
            {
                var conn = Conexao.GetConexaoMov();
                // Parameters bind to VendaItem properties of the same name. PercentualCreditoICMS
                // and ValorCreditoICMS lack the NotaFiscal prefix that the other properties carry,
                // and the SELECT in GetAllItensByVendaId uses the same names.
                const string sql = @"
                    UPDATE venda_item
                    SET 
                        nf_anp_codigo = @NotaFiscalCodigoANP,
                        nf_anp_descricao = @NotaFiscalDescricaoANP,
                        nf_percentual_glp = @NotaFiscalPercentualGlp,
                        nf_percentual_gnn = @NotaFiscalPercentualGnn,
                        nf_percentual_gni = @NotaFiscalPercentualGni,
                        nf_valor_partida = @NotaFiscalValorPartida,
                        nf_aliq_adrem_icms_ret = @NotaFiscalAliquotaAdRemICMSRet,
                        nf_modalidade_bc = @NotaFiscalModalidadeBC,
                        nf_modalidade_bc_st = @NotaFiscalModalidadeBCST,
                        nf_peso_bruto = @NotaFiscalPesoBruto,
                        nf_peso_liquido = @NotaFiscalPesoLiquido,
                        nf_aliquota_interna = @NotaFiscalAliquotaInterna,
                        nf_cfop = @NotaFiscalCFOP,  
                        nf_cst_icms = @NotaFiscalCSTICMS,  
                        nf_cst_pis = @NotaFiscalCSTPIS,  
                        nf_cst_cofins = @NotaFiscalCSTCOFINS,  
                        nf_base_icms = @NotaFiscalBaseICMS,  
                        nf_valor_icms = @NotaFiscalValorICMS,  
                        nf_reducao_bc_icms = @NotaFiscalReducaoBcIcms,  
                        nf_aliquota_icms = @NotaFiscalAliquotaICMS,  
                        nf_aliquota_icms_interestadual = @NotaFiscalAliquotaICMSInterestadual,  
                        nf_percentual_credito_icms = @PercentualCreditoICMS,  
                        nf_valor_credito_icms = @ValorCreditoICMS,  
                        nf_reducao_bc_icms_st = @NotaFiscalReducaoBcIcmsSt,  
                        nf_aliquota_icms_st = @NotaFiscalAliquotaICMSST,  
                        nf_valor_icms_st = @NotaFiscalValorICMSST,  
                        nf_base_icms_st = @NotaFiscalBaseICMSST,  
                        nf_mva = @NotaFiscalMVA,
                        nf_valor_tributos = @NotaFiscalValorTributos,
                        nf_aliquota_pis = @NotaFiscalAliquotaPIS,
                        nf_valor_pis = @NotaFiscalValorPIS,
                        nf_base_pis = @NotaFiscalBasePIS,
                        nf_base_cofins = @NotaFiscalBaseCOFINS,
                        nf_aliquota_cofins = @NotaFiscalAliquotaCOFINS,
                        nf_valor_cofins = @NotaFiscalValorCOFINS,
                        nf_valor_icms_mono_ret = @NotaFiscalValorIcmsMonoRet,
                        nf_quantidade_bcmono_ret = @NotaFiscalQuantidadeBCMonoRet
                        WHERE venda_item.id = @Id
                    ";

                if (conn.Execute(sql, item) == 0)
                    throw new ApplicationException("Ocorreu um erro inesperado ao tentar atualizar os valores do item: " + item.Descricao);
            }
        }

        /// <summary>
        /// Returns every line of one sale, cancelled lines included, because nothing filters on
        /// cancelado. A valid id with no rows gives an empty list.
        /// </summary>
        public List<VendaItem> GetAllItensByVendaId(string vendaId)
        {
            if (!string.IsNullOrEmpty(vendaId))
            {
                var conn = Conexao.GetConexaoMov();
                // Reads back every nf_* field written by AtualizarDadosNFe, PIS, COFINS and
                // monophasic ICMS included.
                const string sql = @"SELECT 
                                    id AS Id,
                                    venda_id AS CodigoVenda,
                                    produto_id AS CodigoProduto,
                                    codigo_produto_interno AS CodigoProdutoInterno,
                                    codigo_barra AS CodigoBarra,
                                    unidade_id AS CodigoUnidade,
                                    sequencia AS Sequencia,
                                    unidade AS Unidade,
                                    quantidade AS Quantidade,
                                    descricao AS Descricao,
                                    valor_unitario AS ValorUnitario,
                                    valor_desconto AS ValorDesconto,
                                    desconto_venda AS DescontoVenda,
                                    valor_acrescimo AS ValorAcrescimo,
                                    acrescimo_venda AS AcrescimoVenda,
                                    valor_bruto AS ValorBruto,
                                    valor_liquido AS ValorLiquido,
                                    cancelado AS Cancelado,
                                    tipo_preco AS TipoPreco,
                                    ncm as Ncm,
                                    cest as Cest,
	                                nf_anp_codigo AS NotaFiscalCodigoANP,
                                    nf_anp_descricao AS NotaFiscalDescricaoANP,
                                    nf_percentual_glp AS NotaFiscalPercentualGlp,
                                    nf_percentual_gnn AS NotaFiscalPercentualGnn,
                                    nf_percentual_gni AS NotaFiscalPercentualGni,
                                    nf_valor_partida AS NotaFiscalValorPartida,
                                    nf_aliq_adrem_icms_ret AS NotaFiscalAliquotaAdRemICMSRet,
                                    nf_modalidade_bc AS NotaFiscalModalidadeBC, 
                                    nf_modalidade_bc_st AS NotaFiscalModalidadeBCST,
                                    nf_peso_bruto AS NotaFiscalPesoBruto,
                                    nf_peso_liquido AS NotaFiscalPesoLiquido,
                                    nf_aliquota_interna AS NotaFiscalAliquotaInterna,

                                    nf_cfop AS NotaFiscalCFOP,  
                                    nf_cst_icms AS NotaFiscalCSTICMS,  
                                    nf_cst_pis AS NotaFiscalCSTPIS,  
                                    nf_cst_cofins AS NotaFiscalCSTCOFINS,  
                                    nf_base_icms AS NotaFiscalBaseICMS,  
                                    nf_valor_icms AS NotaFiscalValorICMS,  
                                    nf_reducao_bc_icms AS NotaFiscalReducaoBcIcms,  
                                    nf_aliquota_icms AS NotaFiscalAliquotaICMS,  
                                    nf_aliquota_icms_interestadual AS NotaFiscalAliquotaICMSInterestadual,  
                                    nf_percentual_credito_icms AS PercentualCreditoICMS,  
                                    nf_valor_credito_icms AS ValorCreditoICMS,  
                                    nf_reducao_bc_icms_st AS NotaFiscalReducaoBcIcmsSt,  
                                    nf_aliquota_icms_st AS NotaFiscalAliquotaICMSST,  
                                    nf_valor_icms_st AS NotaFiscalValorICMSST,  
                                    nf_base_icms_st AS NotaFiscalBaseICMSST,  
                                    nf_mva AS NotaFiscalMVA,
                                    nf_valor_tributos AS NotaFiscalValorTributos,
                                    nf_aliquota_pis AS NotaFiscalAliquotaPIS,
                                    nf_valor_pis AS NotaFiscalValorPIS,
                                    nf_base_pis AS NotaFiscalBasePIS,
                                    nf_base_cofins AS NotaFiscalBaseCOFINS,
                                    nf_aliquota_cofins AS NotaFiscalAliquotaCOFINS,
                                    nf_valor_cofins AS NotaFiscalValorCOFINS,
                                    nf_valor_icms_mono_ret AS NotaFiscalValorIcmsMonoRet,
                                    nf_quantidade_bcmono_ret AS NotaFiscalQuantidadeBCMonoRet,
                                    tributo_id as TributoId
                                FROM 
                                    venda_item 
                                WHERE 
                                    venda_id = @VendaId";

                // Each alias maps a column to its VendaItem property. Renaming a property
                // therefore means changing its alias here and its parameter name in the writes
                // above.
                return conn.Query<VendaItem>(
                    sql,
                    new { VendaId = vendaId }
                ).ToList();
            }

            // Reached only when vendaId is null or empty. Callers get null here but an empty list
            // for a sale without items, so they must handle both.
            return null;
        }

        /// <summary>
        /// Marks a line as cancelled by setting cancelado to 1. The row is kept, so it still comes
        /// back from GetAllItensByVendaId. Unlike the other writes, a null item throws instead of
        /// being ignored.
        /// </summary>
        public void CancelarItem(VendaItem item)
        {
            if (item == null)
                throw new Exception("Nenhum item informado para cancelamento");

            var conn = Conexao.GetConexaoMov();
            const string sql = "UPDATE venda_item SET cancelado = 1 WHERE id = @ItemId";
            
            // No affected row means the Id is not present in venda_item.
            if (conn.Execute(sql, new { item.Id, ItemId = item.Id }) == 0)
                throw new ApplicationException("Ocorreu um erro ao tentar cancelar o item: " + item.Descricao);
        }
    }
}
