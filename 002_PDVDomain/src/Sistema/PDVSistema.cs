/*
 * Holds the system-level data a PDV terminal works with. DadosConexaoApi and DadosApi carry no
 * mapping attributes. Empresa, Cidade, Usuario, GrupoUsuario, GrupoUsuarioPermissao, TerminalPDV
 * and Configuracao are bound to tables and columns through Table and Column attributes. The mapped
 * classes derive from ModeloPDV, except Configuracao, which derives from
 * ConfiguracaoMinimumVersion to gain a minimum-version column and a version field set in code. The
 * ToString overrides decide the text produced wherever these objects are turned into strings, so
 * changing them changes that displayed text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using PDV.Domain.Core;
using PDV.Domain.Enum;

namespace PDV.Domain.Sistema
{
    /// <summary>
    /// Classe para armazenar os dados de conexão e retorno das chamadas realizadas na API. 
    /// </summary>
    public class DadosConexaoApi
    {
        /// <summary>
        /// Código do registro no dispositivo móvel.
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Nome descritivo para a conexão.
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        /// Indica se a conexão é a padrão para o dispositivo móvel.
        /// </summary>
        public bool Padrao { get; set; }

        /// <summary>
        /// Servidor do PDV que contem a API.
        /// </summary>
        public string Servidor { get; set; }

        /// <summary>
        /// Nome do banco de dados a ser utilizado.
        /// </summary>
        public string BancoDados { get; set; }

        /// <summary>
        /// Porta de conexão.
        /// </summary>
        public int Porta { get; set; }

        /// <summary>
        /// Usuário que será utilizado como acesso ao servidor da API.
        /// </summary>
        public string UsuarioAPI { get; set; }

        /// <summary>
        /// Senha do usuário que será utilizado como acesso ao servidor da API.
        /// </summary>
        public string SenhaAPI { get; set; }

        /// <summary>
        /// Bearer token kept next to the user and password as a plain settable string; this class
        /// does no expiry or refresh handling.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// Ordem das conexões.
        /// </summary>
        public int Ordem { get; set; }

        /// <summary>
        /// Returns Descricao as it is, so a connection without a description yields null.
        /// </summary>
        public override string ToString() => Descricao;
    }

    /// <summary>
    /// Wraps a single version string and, like DadosConexaoApi, has no mapping attributes.
    /// </summary>
    public class DadosApi
    {
        public string Versao { get; set; }

        /// <summary>
        /// Falls back to an empty string, so callers never get null when Versao was not filled.
        /// </summary>
        public override string ToString() => Versao ?? string.Empty;
    }

    /// <summary>
    /// Company record bound to table empresa; each property names its column explicitly, and the
    /// three enum-typed properties receive their column values as enum members.
    /// </summary>
    [Table("empresa")]
    public class Empresa: ModeloPDV
    {
        [Column("cidade_id")]
        public string CidadeId { get; set; }

        [Column("cnpj_cpf")]
        public string CnpjCpf { get; set; }

        [Column("nome_fantasia")]
        public string NomeFantasia { get; set; }

        [Column("razao_social")]
        public string RazaoSocial { get; set; }

        [Column("ie_rg")]
        public string IeRg { get; set; }

        [Column("regime_tributario")]
        public RegimeTributarioPDV RegimeTributario { get; set; }

        [Column("regime_especial_tributacao")]
        public RegimeEspecialTributacaoPDV RegimeEspecialTributacao { get; set; }

        [Column("logradouro")]
        public string Logradouro { get; set; }

        [Column("numero")]
        public string Numero { get; set; }

        [Column("cep")]
        public string CEP { get; set; }

        [Column("bairro")]
        public string Bairro { get; set; }

        [Column("uf")]
        public string UF { get; set; }

        [Column("tipo_pessoa")]
        public TipoPessoaPDV TipoPessoa { get; set; }

        /// <summary>
        /// The ?? operator only skips null, so a NomeFantasia that is set but blank is returned
        /// instead of RazaoSocial; only a null NomeFantasia falls back to the legal name.
        /// </summary>
        public override string ToString() => NomeFantasia ?? RazaoSocial;
    }

    /// <summary>
    /// CodigoIbge is kept as a string, so any leading zeros in the code are preserved.
    /// </summary>
    [Table("cidade")]
    public class Cidade : ModeloPDV
    {
        [Column("nome")]
        public string Nome { get; set; }

        [Column("codigo_ibge")]
        public string CodigoIbge { get; set; }

        [Column("uf")]
        public string Uf { get; set; }
    }

    /// <summary>
    /// Stores both the group id and a group description column on the user row, so reading the
    /// description needs no GrupoUsuario lookup.
    /// </summary>
    [Table("usuario")]
    public class Usuario : ModeloPDV
    {
        [Column("nome")]
        public string Nome { get; set; }

        [Column("login")]
        public string Login { get; set; }

        /// <summary>
        /// Senha maps straight to the senha column; this class applies no transformation to the
        /// value.
        /// </summary>
        [Column("senha")]
        public string Senha { get; set; }

        [Column("grupo_usuario_descricao")]
        public string GrupoUsuarioDescricao { get; set; }

        [Column("grupo_usuario_id")]
        public string GrupoUsuarioId { get; set; }

        [Column("conta_corrente_padrao_id")]
        public string ContaCorrentePadraoId { get; set; }

        /// <summary>
        /// Displays Login, which is null if the record was built without one.
        /// </summary>
        public override string ToString() => Login;
    }

    [Table("grupo_usuario")]
    public class GrupoUsuario : ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }
    }

    /// <summary>
    /// Each row ties a group id to a Tipo and Objeto pair and carries five independent boolean
    /// flags, so granting one action, such as Incluir, says nothing about Alterar, Excluir, Liberar
    /// or Confirmar.
    /// </summary>
    [Table("grupo_usuario_permissao")]
    public class GrupoUsuarioPermissao : ModeloPDV
    {
        [Column("grupo_usuario_id")]
        public string GrupoUsuarioId { get; set; }

        [Column("tipo")]
        public string Tipo { get; set; }

        [Column("objeto")]
        public string Objeto { get; set; }

        [Column("alterar")]
        public bool Alterar { get; set; }

        [Column("incluir")]
        public bool Incluir { get; set; }

        [Column("excluir")]
        public bool Excluir { get; set; }

        [Column("liberar")]
        public bool Liberar { get; set; }

        [Column("confirmar")]
        public bool Confirmar { get; set; }
    }

    /// <summary>
    /// Terminal record: besides its number and the budget permission, it carries the fiscal series
    /// id plus the series' starting number, series and model as columns of the same row.
    /// </summary>
    [Table("pdv_terminal")]
    public class TerminalPDV : ModeloPDV
    {
        [Column("descricao")]
        public string Descricao { get; set; }

        [Column("numero_pdv")]
        public int NumeroPDV { get; set; }

        [Column("permitir_orcamento")]
        public bool PermitirOrcamento { get; set; }

        [Column("serie_fiscal_id")]
        public string SerieFiscalId { get; set; }

        /// <summary>
        /// Starting number of the fiscal series as held on the terminal row; being an int, it
        /// cannot hold values above int.MaxValue.
        /// </summary>
        [Column("serie_fiscal_numero_inicial")]
        public int SerieFiscalNumeroInicial { get; set; }

        [Column("serie_fiscal_serie")]
        public int SerieFiscalSerie { get; set; }

        [Column("serie_fiscal_modelo")]
        public ModeloSerieFiscalPDV SerieFiscalModelo { get; set; }
    }

    /// <summary>
    /// Configuration row that inherits MinimumVersionPDV and CurrentVersion. Several properties
    /// have initializer values, which are set at construction and remain only if nothing later
    /// assigns that property.
    /// </summary>
    [Table("configuracao")]
    public class Configuracao : ConfiguracaoMinimumVersion
    {
        [Column("agrupar_produtos")]
        public bool AgruparProdutos { get; set; }

        [Column("forma_calculo_atacado")]
        public FormaCalculoAtacadoPDV FormaCalculoAtacado { get; set; }

        [Column("prioridade_preco")]
        public TipoPrecoPDV PrioridadePreco { get; set; }

        [Column("tipo_caixa")]
        public TipoCaixaPDV TipoCaixa { get; set; }

        [Column("conta_corrente_padrao_id")]
        public string ContaCorrentePadraoId { get; set; }

        [Column("cliente_padrao_id")]
        public string ClientePadraoId { get; set; }

        [Column("empresa_id")]
        public string EmpresaId { get; set; }

        [Column("csc_id")]
        public string CSC_ID { get; set; }

        [Column("csc_numero")]
        public string CSC_Numero { get; set; }

        [Column("indicador_sincronizacao_nfe")]
        public IndicadorSincronizacaoNotaFiscalEnumPDV IndicadorSincronizacaoNotaFiscal { get; set; }

        [Column("certificado_nome")]
        public string CertificadoDigitalNome { get; set; }

        [Column("certificado_senha")]
        public string CertificadoDigitalSenha { get; set; }

        [Column("certificado_digital_arquivo")]
        public string CertificadoDigitalArquivo { get; set; }

        [Column("certificado_serial")]
        public string CertificadoSerial { get; set; }

        /// <summary>
        /// Starts as Arquivo at construction until a stored column value replaces it.
        /// </summary>
        [Column("certificado_local")]
        public TipoCertificadoLocalPDV CertificadoLocal { get; set; } = TipoCertificadoLocalPDV.Arquivo;

        [Column("incluir_contador_autorizado")]
        public bool FiscalIncluirContadorAutorizado { get; set; }

        [Column("contador_cnpf_cpf")]
        public string ContadorCnpjCpf { get; set; }

        [Column("mensagem_fiscal_padrao")]
        public string MensagemFiscalPadrao { get; set; }

        [Column("tipo_movimentacao_padrao_pdv_id")]
        public string TipoMovimentacaoPadraoPDVId { get; set; }

        [Column("credito_icms_aliquota")]
        public decimal CreditoICMSAliquota { get; set; }

        [Column("aliquota_pis")]
        public decimal AliquotaPIS { get; set; }

        [Column("aliquota_cofins")]
        public decimal AliquotaCOFINS { get; set; }

        [Column("controle_bandeira_cartao")]
        public bool VendaControleBandeiraCartao { get; set; }

        [Column("plano_pagamento_padrao_id")]
        public string PlanoPagamentoPadraoId { get; set; }

        /// <summary>
        /// The print model text starts as "01 - Uma linha"; the property is a free string, so
        /// nothing here restricts it to a fixed set of models.
        /// </summary>
        [Column("modelo_impressao_nfce")]
        public string FiscalModeloImpressaoNFCe { get; set; } = "01 - Uma linha";

        /// <summary>
        /// ConfirmarPromocaoPDV starts true, while every other boolean setting in this class starts
        /// false.
        /// </summary>
        [Column("confirmar_promocao")]
        public bool ConfirmarPromocaoPDV { get; set; } = true;

        [Column("imprimir_uma_via_pdv_contingencia")]
        public bool ImprimirUmaViaPDVContingencia { get; set; }

        [Column("conferir_caixa")]
        public bool ConferirCaixa { get; set; }

        [Column("quantidade_vias_fechamento_caixa")]
        public int PDVQtdeViasFechamentoCaixaPDV { get; set; }

        [Column("controlar_limite_credito")]
        public bool ControlarLimiteCredito { get; set; }

        /// <summary>
        /// Nullable int ids, unlike the string ids elsewhere in this class; null means no value was
        /// set.
        /// </summary>
        [Column("titulo_padrao_id")]
        public int? TituloPadraoId { get; set; }

        [Column("titulo_abertura_caixa_padrao_id")]
        public int? TituloAberturaCaixaPadraoId { get; set; }

        /// <summary>
        /// The Balanca settings start at 13, 2, 2, 8, 4, 5 and 2 in the order declared. Each
        /// default is independent, and nothing here derives one from another, so changing
        /// BalancaTamanhoCodigoProduto does not move BalancaInicioIdentificacaoPesoValor.
        /// </summary>
        [Column("balanca_tamanho_geral")]
        public int BalancaTamanhoGeral { get; set; } = 13;

        [Column("balanca_prefixo")]
        public int BalancaPrefixo { get; set; } = 2;

        /// <summary>
        /// Capture starts as Valor and code alignment as Direita; both are enums set at
        /// construction.
        /// </summary>
        [Column("balanca_tipo_captura")]
        public BalancaTipoCapturaPDV BalancaTipoCaptura { get; set; } = BalancaTipoCapturaPDV.Valor;

        [Column("balanca_alinhamento_codigo_produto")]
        public BalancaAlinhamentoCodigoProdutoPDV BalancaAlinhamentoCodigoProduto { get; set; } = BalancaAlinhamentoCodigoProdutoPDV.Direita;

        [Column("balanca_inicio_codigo")]
        public int BalancaInicioCodigo { get; set; } = 2;

        [Column("balanca_inicio_identificacao_peso_valor")]
        public int BalancaInicioIdentificacaoPesoValor { get; set; } = 8;

        [Column("balanca_tamanho_identificacao")]
        public int BalancaTamanhoIdentificacao { get; set; } = 4;

        [Column("balanca_tamanho_codigo_produto")]
        public int BalancaTamanhoCodigoProduto { get; set; } = 5;

        [Column("balanca_casas_decimais_peso_valor")]
        public int BalancaCasasDecimaisPesoValor { get; set; } = 2;

        [Column("tipo_impressao_nfce_pdv")]
        public TipoImpressaoPDV PDVTipoImpressaoNFCe { get; set; } = TipoImpressaoPDV.Direta;        
    }

    /// <summary>
    /// Base class supplying the version data that Configuracao inherits.
    /// </summary>
    public class ConfiguracaoMinimumVersion
    {
        /// <summary>
        /// Minimum version read from the version_pdv_minimum column and kept as text; a plain
        /// string comparison would order "1.0.10" before "1.0.2".
        /// </summary>
        [Column("version_pdv_minimum")]
        public string MinimumVersionPDV { get; set; }

        /// <summary>
        /// CurrentVersion is a public field rather than a property, initialized in code and marked
        /// NotMapped, so its value comes from this class and not from the database.
        /// </summary>
        [NotMapped]
        public string CurrentVersion = "1.0.2";
    }
}
