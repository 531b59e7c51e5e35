/*
 * Loads one company's configuration row from the configuracao table and maps it onto a
 * Configuracao object with Dapper. BuscarConfiguracao puts the shared SELECT text and the company
 * filter together, binds the company id as a query parameter, and returns the first mapped row, or
 * null when no row matches.
 */
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;
using System;
using System.Linq;
using System.Text;
using Dapper;

namespace PDV.Data.Repository
{
    public class ConfiguracaoRepository
    {
        /// <summary>
        /// Each column is aliased to a Configuracao property name because Dapper maps result
        /// columns to properties by matching names, so a renamed property needs its alias changed
        /// here too.
        /// </summary>
        private const String SQL_QUERY = @"
            SELECT 
               empresa_id as EmpresaId,
               cliente_padrao_id as ClientePadraoId,
               conta_corrente_padrao_id as ContaCorrentePadraoId,
               certificado_serial as CertificadoSerial,
               certificado_digital_arquivo as CertificadoDigitalArquivo,
               certificado_senha as CertificadoDigitalSenha,
               certificado_nome as CertificadoDigitalNome,
               certificado_local as CertificadoLocal,
               indicador_sincronizacao_nfe as IndicadorSincronizacaoNotaFiscal,
               csc_numero as CSC_Numero,
               csc_id as CSC_ID,
               incluir_contador_autorizado as FiscalIncluirContadorAutorizado,
               contador_cnpf_cpf as ContadorCnpjCpf,
               mensagem_fiscal_padrao as MensagemFiscalPadrao, 
               tipo_movimentacao_padrao_pdv_id as TipoMovimentacaoPadraoPDVId,
               credito_icms_aliquota as CreditoICMSAliquota,
               plano_pagamento_padrao_id as PlanoPagamentoPadraoId,
               tipo_impressao_nfce_pdv as  PDVTipoImpressaoNFCe,
               aliquota_pis as AliquotaPis,
               aliquota_cofins as AliquotaCofins,
               controle_bandeira_cartao as VendaControleBandeiraCartao,
               balanca_casas_decimais_peso_valor as BalancaCasasDecimaisPesoValor,
               balanca_tamanho_codigo_produto as BalancaTamanhoCodigoProduto,
               balanca_tamanho_identificacao as BalancaTamanhoIdentificacao,
               balanca_inicio_identificacao_peso_valor as BalancaInicioIdentificacaoPesoValor,
               balanca_inicio_codigo as BalancaInicioCodigo,
               balanca_tipo_captura as BalancaTipoCaptura,
               balanca_prefixo as BalancaPrefixo,
               balanca_tamanho_geral as BalancaTamanhoGeral,
               quantidade_vias_fechamento_caixa as PDVQtdeViasFechamentoCaixaPDV,
               controlar_limite_credito as ControlarLimiteCredito,
               titulo_padrao_id as TituloPadraoId,
               titulo_abertura_caixa_padrao_id as TituloAberturaCaixaPadraoId,
               version_pdv_minimum as MinimumVersionPDV,
               confirmar_promocao as ConfirmarPromocaoPDV,
               tipo_caixa as TipoCaixa
            FROM configuracao";

        /// <summary>
        /// The filter is kept apart from the SELECT, and AppendLine puts a line break between them,
        /// so "FROM configuracao" and "WHERE" never run together.
        /// </summary>
        private const String SQL_WHERE = @"
            WHERE
                empresa_id = @EmpresaId";

        public Configuracao BuscarConfiguracao(String empresaId)
        {
            var conn = Conexao.GetConexaoCad();

            var sql = new StringBuilder();
            sql.AppendLine(SQL_QUERY);
            sql.AppendLine(SQL_WHERE);

            // The anonymous object's EmpresaId property binds to @EmpresaId, so the id is sent as
            // a parameter rather than spliced into the SQL text.
            var param = new
            {
                EmpresaId = empresaId
            };

            // FirstOrDefault gives null when the company has no row; if several rows match, only
            // the first is used, and with no ORDER BY which one comes first is not fixed.
            return conn.Query<Configuracao>(sql.ToString(), param).FirstOrDefault();
        }
    }
}
