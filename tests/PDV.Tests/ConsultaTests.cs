/*
 * Checks the read queries of the local repositories against the database. Each test adds a few
 * rows with raw SQL through Executar, then calls one repository method per assertion. Some rows
 * are referenced but never inserted here, such as products P1 and P2, titles T1 to T3, CC1, TR2,
 * TM1 and the state and city rows, so these tests depend on that data already being present. The
 * shared "Banco" collection keeps xUnit from running these tests in parallel with the other
 * database and server tests.
 */
using System;
using System.Linq;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class ConsultaTests : BancoTeste
    {
        /// <summary>
        /// Dapper's Execute binds each property of parametros to the @ name with the same spelling;
        /// with null the statement runs without parameters.
        /// </summary>
        private static void Executar(string sql, object parametros = null) => Conexao.GetConexaoCad().Execute(sql, parametros);

        [Fact]
        public void ProdutosPorCodigosEPrecoDePromocao()
        {
            // Adds a second code for P1 that lives only in produto_referencia, so the reference
            // lookup below can be shown to search this table as well as produto.
            Executar("INSERT INTO produto_referencia (id, produto_id, codigo_barra) VALUES ('PR1', 'P1', @Codigo)", new { Codigo = "1234500000017" });
            // Gives P2 a scale code and a reference code on the produto row itself; the scale code
            // is text with leading zeros, and the lookups below pass the same text.
            Executar("UPDATE produto SET balanca_codigo_produto = @Balanca, codigo_referencia = @Referencia WHERE id = 'P2'", new { Balanca = "0025", Referencia = "REF-2" });
            var hoje = DateTime.Today;
            // PI1 runs from yesterday to tomorrow, with dias_promocao set to today's weekday
            // number (Sunday is 0, so a Wednesday stores "3"), which makes it the one promotion in
            // force. PI2 ended yesterday and has a lower prioridade. Dates go in as yyyy-MM-dd
            // text.
            Executar(@"INSERT INTO promocao_item (id, promocao_id, produto_id, valor_venda, data_inicial, data_final, dias_promocao, prioridade)
                       VALUES ('PI1', 'PM1', 'P2', 8.99, @Ontem, @Amanha, @Dia, 2), ('PI2', 'PM2', 'P2', 7.00, @Antes, @Ontem, NULL, 1)",
                new { Ontem = hoje.AddDays(-1).ToString("yyyy-MM-dd"), Amanha = hoje.AddDays(1).ToString("yyyy-MM-dd"), Antes = hoje.AddDays(-9).ToString("yyyy-MM-dd"), Dia = ((int)hoje.DayOfWeek).ToString() });
            var produtos = new ProdutoRepository();

            Assert.Equal("P1", produtos.GetProdutoPorCodigoBarra("7891000100103").Id);
            Assert.Equal(("UN", 40m, "TR2"), (produtos.GetById("P2").Unidade, produtos.GetById("P2").PercentualMVA, produtos.GetById("P2").TributoId));
            // The internal code is passed as text ("2") and still finds P2.
            Assert.Equal("P2", produtos.GetProdutoPorCodigoInterno("2").Id);
            Assert.Equal("P2", produtos.GetProdutoPorCodigoBalanca("0025").Id);
            // Both reference assertions use the same method. A barcode kept in produto_referencia
            // resolves to P1, and the codigo_referencia column of produto resolves to P2.
            Assert.Equal("P1", produtos.GetProdutoPorCodigoReferencia("1234500000017").Id);
            Assert.Equal("P2", produtos.GetProdutoPorCodigoReferencia("REF-2").Id);
            // A name fragment search; Single fails if more than one product matched.
            Assert.Equal("P1", produtos.GetListaProdutos("Arroz").Single().Id);
            // An unknown barcode yields null rather than an exception.
            Assert.Null(produtos.GetProdutoPorCodigoBarra("000"));

            // Only PI1 is in force today, so its 8.99 is returned; the expired PI2 at 7.00 is not,
            // although it is cheaper. A product with no promotion gives 0, not null.
            Assert.Equal(8.99m, new PromocaoRepository().GetValorPromocao("P2"));
            Assert.Equal(0m, new PromocaoRepository().GetValorPromocao("P1"));
            Assert.Equal(8.99m, new PromocaoRepository().GetPromocao("P2").Single().ValorVenda);
            // GetById still finds the expired PI2, so the date filtering applies to the promotion
            // queries above and not to this one.
            Assert.Equal("P2", new PromocaoRepository().GetById("PI2").ProdutoId);
        }

        [Fact]
        public void PessoasEClientes()
        {
            // C1 has cliente = 1 and tipo_pessoa 0, while F1 has cliente = 0 and tipo_pessoa 1.
            // Both names contain the filter word used below.
            Executar(@"INSERT INTO pessoa (id, razao_social, tipo_pessoa, cnpj_cpf, cidade_id, codigo_interno, cliente)
                       VALUES ('C1', 'Maria Silva', 0, '123.456.789-09', '3550308', 10, 1), ('F1', 'Fornecedor Silva Ltda', 1, '22.333.444/0001-55', NULL, 11, 0)");
            var pessoas = new PessoaRepository();

            // tipo_pessoa 0 maps to TipoPessoaPDV.Fisica.
            Assert.Equal(("Maria Silva", TipoPessoaPDV.Fisica, "3550308"), (pessoas.GetPessoaById("C1").RazaoSocial, pessoas.GetPessoaById("C1").TipoPessoa, pessoas.GetPessoaById("C1").CidadeId));
            // The code is passed as text and matched against the integer codigo_interno 11.
            Assert.Equal("F1", pessoas.GetPessoaByCodigoInterno("11").Id);
            Assert.Equal(2, pessoas.GetAllPessoasByFilter("Silva").Count());
            // GetAllClientes takes a literal WHERE clause, so the caller writes the SQL filter;
            // only C1 has cliente = 1.
            Assert.Equal("C1", pessoas.GetAllClientes("WHERE cliente = 1").Single().Id);
            // Exactly two people exist after the insert, so the table starts without pessoa rows.
            Assert.Equal(2, pessoas.GetAllPessoas().Count());
        }

        [Fact]
        public void TitulosPlanosValesCredenciadorasEContas()
        {
            // PP1 has one instalment and condition '00', PP2 has three; both are linked to title
            // T2. Vale 1 (numero '2') has 10.00 left. Vale 2 (numero '3') has 0 left of 5.00 but
            // is still marked Disponivel. CR3 has no CNPJ.
            Executar(@"INSERT INTO plano_pagamento (id, descricao, codigo_interno, quantidade_parcelas, condicao_pagamento) VALUES ('PP1', 'À vista', 1, 1, '00'), ('PP2', '3x', 2, 3, '00/30/60');
                       INSERT INTO plano_pagamento_titulo (id, plano_pagamento_id, titulo_id) VALUES ('PT1', 'PP1', 'T2'), ('PT2', 'PP2', 'T2');
                       INSERT INTO vale_credito (codigo_interno, numero, cliente_id, empresa_id, valor, valor_original, situacao) VALUES (1, '2', 'C1', 'E1', 10, 10, 'Disponivel'), (2, '3', 'C1', 'E1', 0, 5, 'Disponivel');
                       INSERT INTO credenciadora_cartao (id, descricao, cnpj) VALUES ('CR1', 'Cielo S.A.', '01.027.058/0001-91'), ('CR2', 'Rede', '01.425.787/0001-04'), ('CR3', 'Redecard Antiga', NULL)");

            var titulos = new TituloRepository();
            // Titles come back ordered T3, T2, T1, so this checks order as well as content.
            Assert.Equal(new[] { "T3", "T2", "T1" }, titulos.GetAllTitulos().Select(t => t.Id));
            Assert.Equal(("T1", TipoTituloPDV.Dinheiro), (titulos.GetTituloDinheiroPadrao().Id, titulos.GetTituloDinheiroPadrao().TipoTitulo));
            Assert.True(titulos.GetById("T2").SolicitarDadosCartao);

            var planos = new PlanoPagamentoRepository();
            Assert.Equal(2, planos.GetListaPlanoPagamento().Count());
            // With the value 10.00 only PP2 is listed, so this overload narrows the plans by the
            // amount passed.
            Assert.Equal("PP2", planos.GetListaPlanoPagamento(10m).Single().Id);
            Assert.Equal(("PP2", 3), (planos.GetByCodigoInterno("2").Id, planos.GetById("PP2").QuantidadeParcelas));
            // Of the two plans linked to T2, only the single-instalment PP1 is returned as the
            // cash option.
            Assert.Equal("PP1", planos.GetListaPlanoPagamentoPorTituloAvista(titulos.GetById("T2")).Single().Id);

            var vales = new ValeCreditoRepository();
            // The number is passed zero-padded ("000002") and still matches the vale stored as
            // '2'.
            Assert.Equal(10m, vales.GetValesDisponiveis("C1", "E1", "000002").Single().Valor);
            // Without a number filter, vale 2 is left out because its balance is 0, even though
            // its situacao is Disponivel.
            Assert.Single(vales.GetValesDisponiveis("C1", "E1"));
            // The result is true when asking from E2, because the vale belongs to E1, and false
            // when asking from E1 itself.
            Assert.True(vales.ExisteValeDoClienteEmOutraEmpresa("C1", "E2", "2"));
            Assert.False(vales.ExisteValeDoClienteEmOutraEmpresa("C1", "E1", "2"));

            var credenciadoras = new CredenciadoraCartaoRepository();
            // Network names match regardless of case: an uppercase and a lowercase query both
            // resolve. The lowercase one must give CR2 even though CR3's description starts with
            // the same word. An unmatched name gives null.
            Assert.Equal("CR1", credenciadoras.ResolverPorRede("CIELO").Id);
            Assert.Equal("CR2", credenciadoras.ResolverPorRede("rede").Id);
            Assert.Null(credenciadoras.ResolverPorRede("Stone"));

            Assert.Equal("Caixa 01", new ContaCorrenteRepository().GetById("CC1").Descricao);
        }

        [Fact]
        public void EstadosUnidadesETabelasFiscais()
        {
            // R1 sets descontar_icms_base_pis_cofins = 1, which is read back as true below. The
            // two classificacao rows carry CST '000' and '200' for the CST lookup.
            Executar(@"INSERT INTO regra_fiscal (id, descricao, gerar_icms, gerar_icms_st, descontar_icms_base_pis_cofins) VALUES ('R1', 'Tributada', 1, 0, 1);
                       INSERT INTO classificacao_tributaria (codigo_classificacao_tributaria, descricao_codigo_classificacao_tributaria, codigo_situacao_tributaria, percentual_reducao_ibs)
                       VALUES ('000001', 'Tributação integral', '000', 0), ('200003', 'Redução de 60%', '200', 60)");

            // States are found both by UF abbreviation and by Id. GetEstadosUF returns a list,
            // which must hold exactly one entry.
            Assert.Equal(("35", "São Paulo"), (new EstadoRepository().GetByUF("SP").Id, new EstadoRepository().GetById("35").Nome));
            Assert.Single(new EstadoRepository().GetEstadosUF("SP"));
            Assert.Equal("UN", new UnidadeRepository().GetById("UN").Sigla);
            Assert.Equal("3550308", new CidadeRepository().GetById("3550308").CodigoIbge);
            Assert.Equal(15.28m, new NCMRepository().GetByCodigo("22021000").ImpFederal);

            Assert.Equal("Substituição tributária", new TributoRepository().GetById("TR2").Descricao);
            Assert.Equal("TM1", new TipoMovimentacaoRepository().GetByCodigoInterno("1").Id);
            Assert.Equal("Venda de mercadoria", new TipoMovimentacaoRepository().GetById("TM1").NFeNaturezaOperacao);
            Assert.Equal("TR2", new TributoTipoMovRepository().GetById("TTM2").TributoId);
            // Given tribute TR2 and movement type TM1, the output rule resolved is TTS2, with its
            // CFOP and the destination-state ICMS rate.
            var saida = new TributoTipoMovRepository().GetTributoTipoMov("TR2", "TM1");
            Assert.Equal(("TTS2", "5405", 18m), (saida.Id, saida.CFOP, saida.AliquotaICMSInternaUFDestino));
            Assert.True(new RegraFiscalRepository().GetById("R1").DescontarIcmsBasePisCofins);

            var classificacoes = new ClassificacaoTributariaRepository();
            Assert.Equal(2, classificacoes.GetAll().Count());
            // GetByCst returns a list, and only one classification row has CST '000'.
            Assert.Equal(60m, classificacoes.GetByCodigo("200003").PercentualReducaoIbs);
            Assert.Equal("000001", classificacoes.GetByCst("000").Single().CodigoClassificacaoTributaria);
        }
    }
}
