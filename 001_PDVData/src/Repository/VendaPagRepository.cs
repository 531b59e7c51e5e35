using Dapper;
using PDV.Data.Core;
using PDV.Domain.Vendas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDV.Data.Repository
{
    /// <summary>
    /// Persists the payments of a sale in the movement database.
    /// </summary>
    public class VendaPagRepository
    {
        public int ObterUltimaSequencia(string vendaId)
        {
            var conn = Conexao.GetConexaoMov();
            return conn.ExecuteScalar<int>("SELECT COALESCE(MAX(sequencia), 0) FROM venda_pag WHERE venda_id = @VendaId", new { VendaId = vendaId });
        }

        public void Create(VendaPag pagamento)
        {
            var conn = Conexao.GetConexaoMov();
            pagamento.Id = Guid.NewGuid().ToString();

            const string sql = @"INSERT INTO venda_pag (id, venda_id, sequencia, vencimento, valor_pago, valor_informado, titulo_id, funcionario_id, bandeira_cartao_id, tipo_bandeira_nfe,
                                    codigo_autorizacao_cartao, parcelas_cartao, observacoes_cartao, titulo_descricao, plano_pagamento_descricao, titulo_tipo_recebimento,
                                    titulo_tipo_titulo, titulo_abrir_gaveta, titulo_exige_emissao_nfce)
                                VALUES (@Id, @VendaId, @Sequencia, @Vencimento, @ValorPago, @ValorInformado, @TituloId, @FuncionarioId, @BandeiraCartaoId, @TipoBandeiraNFe,
                                    @CodigoAutorizacaoCartao, @ParcelasCartao, @ObservacoesCartao, @TituloDescricao, @PlanoPagamentoDescricao, @TituloTipoRecebimento,
                                    @TituloTipoTitulo, @TituloAbrirGaveta, @TituloExigeEmissaoNFCe)";

            if (conn.Execute(sql, pagamento) == 0)
                throw new ApplicationException("Ocorreu um erro inesperado ao tentar salvar o pagamento no banco de dados");
        }

        public void Delete(string id)
        {
            var conn = Conexao.GetConexaoMov();
            conn.Execute("DELETE FROM venda_pag WHERE id = @Id", new { Id = id });
        }

        public void ExcluirPagamentos(string vendaId)
        {
            var conn = Conexao.GetConexaoMov();
            conn.Execute("DELETE FROM venda_pag WHERE venda_id = @VendaId", new { VendaId = vendaId });
        }

        public List<VendaPag> GetAllPagamentosByVendaId(string vendaId)
        {
            var conn = Conexao.GetConexaoMov();
            const string sql = @"SELECT id AS Id, venda_id AS VendaId, sequencia AS Sequencia, vencimento AS Vencimento, valor_pago AS ValorPago, valor_informado AS ValorInformado,
                                    titulo_id AS TituloId, funcionario_id AS FuncionarioId, bandeira_cartao_id AS BandeiraCartaoId, tipo_bandeira_nfe AS TipoBandeiraNFe,
                                    codigo_autorizacao_cartao AS CodigoAutorizacaoCartao, parcelas_cartao AS ParcelasCartao, observacoes_cartao AS ObservacoesCartao,
                                    titulo_descricao AS TituloDescricao, plano_pagamento_descricao AS PlanoPagamentoDescricao, titulo_tipo_recebimento AS TituloTipoRecebimento,
                                    titulo_tipo_titulo AS TituloTipoTitulo, titulo_abrir_gaveta AS TituloAbrirGaveta, titulo_exige_emissao_nfce AS TituloExigeEmissaoNFCe
                                FROM venda_pag WHERE venda_id = @VendaId ORDER BY sequencia";

            return conn.Query<VendaPag>(sql, new { VendaId = vendaId }).ToList();
        }
    }
}
