using Dapper;
using PDV.Data.Core;
using PDV.Data.Request;
using PDV.Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Persists sale headers in the movement database.
    /// </summary>
    public class VendaRepository : CoreRepository<Venda>
    {
        const string SQL_SELECT_VENDA = @"SELECT id AS Id, data_venda AS DataVenda, data_faturamento AS DataFaturamento, hora_venda AS HoraVenda, hora_faturamento AS HoraFaturamento,
                            valor_bruto AS ValorBruto, valor_desconto AS ValorDesconto, valor_acrescimo AS ValorAcrescimo, valor_liquido AS ValorLiquido, valor_produtos AS ValorProdutos,
                            valor_pago AS ValorPago, valor_informado AS ValorInformado, valor_troco AS ValorTroco,
                            cliente_id AS ClienteId, cliente_tipo_pessoa AS ClienteTipoPessoa, cliente_cnpj_cpf AS ClienteCnpjCpf, cliente_ie_rg AS ClienteIeRg, cliente_nome AS ClienteNome,
                            cliente_endereco AS ClienteEndereco, cliente_numero AS ClienteNumero, cliente_bairro AS ClienteBairro, cliente_uf AS ClienteUf, cliente_cidade_id AS ClienteCidadeId,
                            cliente_cep AS ClienteCep, cliente_cidade_codigo_ibge AS ClienteCidadeCodigoIbge, cliente_cidade_nome AS ClienteCidadeNome, cliente_email AS ClienteEmail,
                            nota_fiscal_situacao AS NotaFiscalSituacao, nota_fiscal_numero AS NotaFiscalNumero, nota_fiscal_cnf AS NotaFiscalCNF, nota_fiscal_serie AS NotaFiscalSerie,
                            nota_fiscal_natureza_operacao AS NotaFiscalNaturezaOperacao, nota_fiscal_info_contribuinte AS NotaFiscalInfoContribuinte,
                            nota_fiscal_tipo_movimentacao_id AS NotaFiscalTipoMovimentacaoId, nota_fiscal_serie_fiscal_id AS NotaFiscalSerieFiscalId, nota_fiscal_xml AS NotaFiscalXML,
                            nota_fiscal_chave_acesso AS NotaFiscalChaveAcesso, nota_fiscal_protocolo AS NotaFiscalProtocolo, nota_fiscal_protocolo_dh AS NotaFiscalProtocoloDH,
                            nota_fiscal_cstat AS NotaFiscalCstat, nota_fiscal_retorno_web_service AS NotaFiscalRetornoWebService,
                            terminal_id AS TerminalId, movimento_id AS MovimentoId, empresa_id AS EmpresaId, operador_id AS OperadorId, operador_nome AS OperadorNome, vendedor_id AS VendedorId,
                            plano_pagamento_id AS PlanoPagamentoId, plano_pagamento_descricao AS PlanoPagamentoDescricao, situacao AS Situacao, motivo_cancelamento AS MotivoCancelamento,
                            sequencia AS Sequencia, sincronizacao_situacao AS SincronizacaoSituacao, sincronizacao_erro AS SincronizacaoErro
                            FROM venda";

        /// <summary>
        /// Inserts a new open sale; the id and the sequence are generated here.
        /// </summary>
        public void Create(Venda venda)
        {
            if (string.IsNullOrEmpty(venda.MovimentoId))
                throw new Exception("Movimento da venda não informado");

            var conn = Conexao.GetConexaoMov();
            venda.Id = Guid.NewGuid().ToString();
            venda.Sequencia = conn.ExecuteScalar<int>("SELECT COALESCE(MAX(sequencia), 0) + 1 FROM venda");

            const string sql = @"INSERT INTO venda (id, data_venda, hora_venda, valor_bruto, valor_desconto, valor_acrescimo, valor_liquido, valor_produtos, valor_pago, valor_informado, valor_troco,
                                    nota_fiscal_situacao, nota_fiscal_serie, terminal_id, movimento_id, empresa_id, operador_id, operador_nome, vendedor_id, plano_pagamento_id,
                                    plano_pagamento_descricao, situacao, sequencia, sincronizacao_situacao)
                                VALUES (@Id, @DataVenda, @HoraVenda, @ValorBruto, @ValorDesconto, @ValorAcrescimo, @ValorLiquido, @ValorProdutos, @ValorPago, @ValorInformado, @ValorTroco,
                                    @NotaFiscalSituacao, @NotaFiscalSerie, @TerminalId, @MovimentoId, @EmpresaId, @OperadorId, @OperadorNome, @VendedorId, @PlanoPagamentoId,
                                    @PlanoPagamentoDescricao, @Situacao, @Sequencia, @SincronizacaoSituacao)";

            if (conn.Execute(sql, venda) == 0)
                throw new ApplicationException("Ocorreu um erro inesperado ao tentar salvar a venda no banco de dados");
        }

        public List<Venda> GetAll(GetAllVendaRequest request)
        {
            var conn = Conexao.GetConexaoMov();
            var sql = new StringBuilder(SQL_SELECT_VENDA);
            var condicoes = new List<string>();
            var parametros = new DynamicParameters();

            if (!string.IsNullOrEmpty(request.MovimentoId))
            {
                condicoes.Add("movimento_id = @MovimentoId");
                parametros.Add("MovimentoId", request.MovimentoId);
            }

            if (request.SituacaoVenda != null)
            {
                condicoes.Add("situacao = @Situacao");
                parametros.Add("Situacao", (int)request.SituacaoVenda);
            }

            if (request.SituacaoSincronizacao != null && request.SituacaoSincronizacao.Any())
            {
                condicoes.Add($"sincronizacao_situacao IN ({string.Join(", ", request.SituacaoSincronizacao.Select((_, i) => $"@SituacaoSincronizacao{i}"))})");
                for (int i = 0; i < request.SituacaoSincronizacao.Count; i++)
                    parametros.Add($"SituacaoSincronizacao{i}", (int)request.SituacaoSincronizacao[i]);
            }

            if (condicoes.Any())
                sql.Append(" WHERE " + string.Join(" AND ", condicoes));

            sql.Append(" ORDER BY sequencia");
            return conn.Query<Venda>(sql.ToString(), parametros).ToList();
        }

        /// <summary>
        /// Highest invoice number stored; 0 when no sale has one.
        /// </summary>
        public int GetUltimoNumeroNFe()
        {
            var conn = Conexao.GetConexaoMov();
            return conn.ExecuteScalar<int>("SELECT COALESCE(MAX(nota_fiscal_numero), 0) FROM venda");
        }

        public void AtualizarValoresPagos(Venda venda)
        {
            Atualizar(@"UPDATE venda SET valor_pago = @ValorPago, valor_informado = @ValorInformado WHERE id = @Id", venda);
        }

        public void AtualizarDescontoAcrescimo(Venda venda)
        {
            Atualizar(@"UPDATE venda SET valor_desconto = @ValorDesconto, valor_acrescimo = @ValorAcrescimo, valor_liquido = @ValorLiquido WHERE id = @Id", venda);
        }

        public void AtualizarDadosConsumidor(Venda venda)
        {
            Atualizar(@"UPDATE venda SET cliente_id = @ClienteId, cliente_tipo_pessoa = @ClienteTipoPessoa, cliente_cnpj_cpf = @ClienteCnpjCpf, cliente_ie_rg = @ClienteIeRg,
                            cliente_nome = @ClienteNome, cliente_endereco = @ClienteEndereco, cliente_numero = @ClienteNumero, cliente_bairro = @ClienteBairro, cliente_uf = @ClienteUf,
                            cliente_cidade_id = @ClienteCidadeId, cliente_cep = @ClienteCep, cliente_cidade_codigo_ibge = @ClienteCidadeCodigoIbge, cliente_cidade_nome = @ClienteCidadeNome,
                            cliente_email = @ClienteEmail
                        WHERE id = @Id", venda);
        }

        public void AtualizarDadosNotaFiscal(Venda venda)
        {
            Atualizar(@"UPDATE venda SET nota_fiscal_situacao = @NotaFiscalSituacao, nota_fiscal_numero = @NotaFiscalNumero, nota_fiscal_cnf = @NotaFiscalCNF,
                            nota_fiscal_serie = @NotaFiscalSerie, nota_fiscal_natureza_operacao = @NotaFiscalNaturezaOperacao, nota_fiscal_info_contribuinte = @NotaFiscalInfoContribuinte,
                            nota_fiscal_tipo_movimentacao_id = @NotaFiscalTipoMovimentacaoId, nota_fiscal_serie_fiscal_id = @NotaFiscalSerieFiscalId, nota_fiscal_xml = @NotaFiscalXML,
                            nota_fiscal_chave_acesso = @NotaFiscalChaveAcesso, nota_fiscal_protocolo = @NotaFiscalProtocolo, nota_fiscal_protocolo_dh = @NotaFiscalProtocoloDH,
                            nota_fiscal_cstat = @NotaFiscalCstat, nota_fiscal_retorno_web_service = @NotaFiscalRetornoWebService
                        WHERE id = @Id", venda);
        }

        public void AtualizarVenda(Venda venda)
        {
            Atualizar(@"UPDATE venda SET data_faturamento = @DataFaturamento, hora_faturamento = @HoraFaturamento, valor_bruto = @ValorBruto, valor_desconto = @ValorDesconto,
                            valor_acrescimo = @ValorAcrescimo, valor_liquido = @ValorLiquido, valor_produtos = @ValorProdutos, valor_pago = @ValorPago,
                            valor_informado = @ValorInformado, valor_troco = @ValorTroco, situacao = @Situacao, motivo_cancelamento = @MotivoCancelamento
                        WHERE id = @Id", venda);
        }

        private static void Atualizar(string sql, Venda venda)
        {
            var conn = Conexao.GetConexaoMov();
            if (conn.Execute(sql, venda) == 0)
                throw new ApplicationException("Ocorreu um erro inesperado ao tentar atualizar a venda: " + venda.Id);
        }
    }
}
