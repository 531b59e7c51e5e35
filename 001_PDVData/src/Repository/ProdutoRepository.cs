/*
 * Looks up products for sale through Dapper. Each lookup joins produto with its unidade row and
 * with any produto_referencia rows. The single-product methods repeat the full column list inline
 * and add one exact-match WHERE. They return the first row, or null when none matches.
 * GetListaProdutos instead combines SQL_PRODUTO with an optional multi-column search and caps the
 * result at 100 rows. Because of the left join, a product with several reference rows yields
 * several rows that differ only in CodigoBarraReferencia.
 */
using System.Data;
using System.Text;
using System.Collections.Generic;
using Dapper;
using PDV.Data.Domain;
using PDV.Data.Core;

namespace PDV.Data.Repository
{
    public class ProdutoRepository
    {
        /// <summary>
        /// The inner join drops products whose codigo_unidade has no matching unidade row. The left
        /// join keeps products that have no reference. The unit's sigla is returned under the alias
        /// unidade.
        /// </summary>
        private const string SQL_PRODUTO = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
            ";
        private const string FILTRO_PRODUTO = @"
            WHERE produto.codigo_interno = @Filtro OR produto.codigo_barra = @Filtro OR
                  produto.descricao LIKE @FiltroLike OR
                  produto_referencia.codigo_barra like @FiltroLike OR
                  produto.codigo_referencia = @Filtro";
        /// <summary>
        /// Matches only the product's own codigo_barra, not barcodes held in produto_referencia.
        /// There is no ORDER BY, so when the join yields several rows, which one
        /// QueryFirstOrDefault returns is up to the database.
        /// </summary>
        public Produto GetProdutoPorCodigoBarra(string codigoBarra)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            var sql = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
             WHERE produto.codigo_barra = @codigo_barra";

            // QueryFirstOrDefault yields null when the barcode matches no product.
            return conn.QueryFirstOrDefault<Produto>(sql, new { codigo_barra = codigoBarra });
        }

        /// <summary>
        /// Unlike the other single-product lookups, this select also reads aliq_pis_dif and
        /// aliq_cofins_dif. Products loaded by any other method of this class leave AliqPisDif and
        /// AliqCofinsDif at their default values.
        /// </summary>
        public Produto GetById(string id)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            var sql = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal,
            produto.aliq_pis_dif AS AliqPisDif, produto.aliq_cofins_dif AS AliqCofinsDif
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
             WHERE produto.id = @Id";

            return conn.QueryFirstOrDefault<Produto>(sql, new { Id = id });
        }

        /// <summary>
        /// A null or empty filtro skips FILTRO_PRODUTO, and the query returns the first 100 joined
        /// rows in whatever order the database gives.
        /// </summary>
        public IEnumerable<Produto> GetListaProdutos(string filtro)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine(SQL_PRODUTO);

            if (!string.IsNullOrEmpty(filtro))
            {
                sql.AppendLine(FILTRO_PRODUTO);
            }

            // The limit counts joined rows, not products, so a product with three references uses
            // three of the 100 slots.
            sql.AppendLine("LIMIT 100");
            // Both parameters are sent even without a WHERE clause. For "7891", Filtro is "7891"
            // for the exact matches and FiltroLike is "%7891%" for the substring matches.
            return conn.Query<Produto>(sql.ToString(), new { Filtro = filtro, FiltroLike = "%" + filtro + "%" });
        }

        public Produto GetProdutoPorCodigoInterno(string codigo)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            var sql = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
             WHERE produto.codigo_interno = @codigo";

            // Exact match on codigo_interno; the result is null when no product has that code.
            return conn.QueryFirstOrDefault<Produto>(sql, new { codigo = codigo });
        }

        public Produto GetProdutoPorCodigoBalanca(string codigo)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            // Filters on balanca_codigo_produto, a column the select list does not return, so the
            // code that was searched for is not on the resulting Produto.
            var sql = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
             WHERE produto.balanca_codigo_produto = @codigo";

            return conn.QueryFirstOrDefault<Produto>(sql, new { codigo = codigo });
        }

        public Produto GetProdutoPorCodigoReferencia(string codigo)
        {
            IDbConnection conn = Conexao.GetConexaoCad();

            // Matches when either a produto_referencia barcode or the product's own
            // codigo_referencia equals the code. The main codigo_barra is not checked.
            var sql = @"
            SELECT produto.id, produto.codigo_barra AS CodigoBarra, produto.descricao,
            produto.valor_venda AS ValorVenda, produto.codigo_unidade as CodigoUnidade, unidade.sigla as unidade,
            ncm,cest, imagem_id as ImagemId, atacado_quantidade as QuantidadeAtacado, atacado_valor as ValorAtacado,
            codigo_interno as CodigoInterno, imagem_id as ImagemId, tributo_id as TributoId,
            produto.anp_codigo AS CodigoANP,
            produto.anp_descricao AS DescricaoANP,
            produto.percentual_glp AS PercentualGlp,
            produto.percentual_gnn AS PercentualGnn,
            produto.percentual_gni AS PercentualGni,
            produto.valor_partida AS ValorPartida,
            produto.aliq_adrem_icms_ret AS AliquotaAdRemICMSRet,
            produto.modalidade_bc AS ModalidadeBC,
            produto.modalidade_bc_st AS ModalidadeBCST,
            produto.peso_bruto AS PesoBruto,
            produto.peso_liquido AS PesoLiquido,
            produto.aliquota_interna AS AliquotaInterna,
            produto.percentual_mva AS PercentualMVA,
            produto_referencia.codigo_barra as CodigoBarraReferencia,
            produto.codigo_referencia as CodigoReferencia,
            produto.codigo_beneficio_fiscal AS CodigoBeneficioFiscal
            FROM produto
            inner join unidade on unidade.id = produto.codigo_unidade
            left join produto_referencia on produto_referencia.produto_id = produto.id 
             
                
                WHERE 
                    produto_referencia.codigo_barra = @codigo
                OR
                    produto.codigo_referencia = @codigo";

            // When several products or reference rows match, the first row returned by the
            // database wins.
            return conn.QueryFirstOrDefault<Produto>(sql, new { codigo = codigo });
        }
    }
}
