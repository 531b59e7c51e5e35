-- Banco de cadastro (data/cadastro.db)

-- Sistema
CREATE TABLE IF NOT EXISTS empresa (
    id TEXT PRIMARY KEY,
    nome_fantasia TEXT,
    razao_social TEXT,
    cnpj_cpf TEXT,
    ie_rg TEXT,
    cidade_id TEXT,
    regime_tributario INTEGER,
    regime_especial_tributacao INTEGER,
    tipo_pessoa INTEGER,
    logradouro TEXT,
    numero TEXT,
    cep TEXT,
    bairro TEXT,
    uf TEXT
);

CREATE TABLE IF NOT EXISTS configuracao (
    empresa_id TEXT,
    cliente_padrao_id TEXT,
    conta_corrente_padrao_id TEXT,
    certificado_serial TEXT,
    certificado_digital_arquivo TEXT,
    certificado_senha TEXT,
    certificado_nome TEXT,
    certificado_local INTEGER,
    indicador_sincronizacao_nfe INTEGER,
    csc_numero TEXT,
    csc_id TEXT,
    incluir_contador_autorizado INTEGER,
    contador_cnpf_cpf TEXT,
    mensagem_fiscal_padrao TEXT,
    tipo_movimentacao_padrao_pdv_id TEXT,
    credito_icms_aliquota NUMERIC,
    plano_pagamento_padrao_id TEXT,
    tipo_impressao_nfce_pdv INTEGER,
    aliquota_pis NUMERIC,
    aliquota_cofins NUMERIC,
    controle_bandeira_cartao INTEGER,
    balanca_casas_decimais_peso_valor INTEGER,
    balanca_tamanho_codigo_produto INTEGER,
    balanca_tamanho_identificacao INTEGER,
    balanca_inicio_identificacao_peso_valor INTEGER,
    balanca_inicio_codigo INTEGER,
    balanca_tipo_captura INTEGER,
    balanca_prefixo INTEGER,
    balanca_tamanho_geral INTEGER,
    balanca_alinhamento_codigo_produto INTEGER,
    quantidade_vias_fechamento_caixa INTEGER,
    controlar_limite_credito INTEGER,
    titulo_padrao_id INTEGER,
    titulo_abertura_caixa_padrao_id INTEGER,
    version_pdv_minimum TEXT,
    confirmar_promocao INTEGER,
    agrupar_produtos INTEGER,
    forma_calculo_atacado INTEGER,
    prioridade_preco INTEGER,
    tipo_caixa INTEGER,
    modelo_impressao_nfce TEXT,
    imprimir_uma_via_pdv_contingencia INTEGER,
    conferir_caixa INTEGER
);

CREATE TABLE IF NOT EXISTS pdv_terminal (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    numero_pdv INTEGER,
    permitir_orcamento INTEGER,
    serie_fiscal_id TEXT,
    serie_fiscal_numero_inicial INTEGER,
    serie_fiscal_serie INTEGER,
    serie_fiscal_modelo INTEGER
);

CREATE TABLE IF NOT EXISTS estado (
    id TEXT PRIMARY KEY,
    uf TEXT,
    nome TEXT,
    aliq_ibs NUMERIC
);

CREATE TABLE IF NOT EXISTS cidade (
    id TEXT PRIMARY KEY,
    nome TEXT,
    codigo_ibge TEXT,
    uf TEXT
);

-- Usuários e permissões
CREATE TABLE IF NOT EXISTS usuario (
    id TEXT PRIMARY KEY,
    nome TEXT,
    login TEXT,
    senha TEXT,
    grupo_usuario_descricao TEXT,
    grupo_usuario_id TEXT,
    conta_corrente_padrao_id TEXT
);

CREATE TABLE IF NOT EXISTS grupo_usuario (
    id TEXT PRIMARY KEY,
    descricao TEXT
);

CREATE TABLE IF NOT EXISTS grupo_usuario_permissao (
    id TEXT PRIMARY KEY,
    grupo_usuario_id TEXT,
    tipo TEXT,
    objeto TEXT,
    alterar INTEGER,
    incluir INTEGER,
    excluir INTEGER,
    liberar INTEGER,
    confirmar INTEGER
);

-- Pessoas
CREATE TABLE IF NOT EXISTS pessoa (
    id TEXT PRIMARY KEY,
    razao_social TEXT,
    nome_fantasia TEXT,
    tipo_pessoa INTEGER,
    cnpj_cpf TEXT,
    ie_rg TEXT,
    logradouro TEXT,
    numero TEXT,
    complemento TEXT,
    bairro TEXT,
    cep TEXT,
    uf TEXT,
    cidade_id TEXT,
    codigo_pais TEXT,
    codigo_interno INTEGER,
    cliente INTEGER
);

-- Produtos
CREATE TABLE IF NOT EXISTS unidade (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    sigla TEXT
);

CREATE TABLE IF NOT EXISTS produto (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    codigo_barra TEXT,
    codigo_interno INTEGER,
    codigo_referencia TEXT,
    codigo_unidade TEXT,
    unidade TEXT,
    valor_venda NUMERIC,
    atacado_quantidade NUMERIC,
    atacado_valor NUMERIC,
    inativo INTEGER,
    ncm TEXT,
    cest TEXT,
    imagem_id TEXT,
    tributo_id TEXT,
    anp_codigo TEXT,
    anp_descricao TEXT,
    percentual_glp NUMERIC,
    percentual_gnn NUMERIC,
    percentual_gni NUMERIC,
    valor_partida NUMERIC,
    aliq_adrem_icms_ret NUMERIC,
    peso_bruto NUMERIC,
    peso_liquido NUMERIC,
    aliquota_interna NUMERIC,
    percentual_mva NUMERIC,
    aliq_pis_dif NUMERIC,
    aliq_cofins_dif NUMERIC,
    balanca_teclado INTEGER,
    balanca_tecla INTEGER,
    balanca_codigo_produto TEXT,
    balanca_tipo_captura INTEGER,
    codigo_beneficio_fiscal TEXT,
    modalidade_bc INTEGER,
    modalidade_bc_st INTEGER
);

CREATE TABLE IF NOT EXISTS produto_referencia (
    id TEXT PRIMARY KEY,
    produto_id TEXT,
    codigo_barra TEXT
);

CREATE TABLE IF NOT EXISTS promocao_item (
    id TEXT PRIMARY KEY,
    promocao_id TEXT,
    produto_id TEXT,
    descricao TEXT,
    valor_venda NUMERIC,
    data_inicial TEXT,
    data_final TEXT,
    hora_inicial TEXT,
    hora_final TEXT,
    dias_promocao TEXT,
    prioridade INTEGER,
    tipo_periodo INTEGER
);

-- Financeiro
CREATE TABLE IF NOT EXISTS titulo (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    tipo_titulo TEXT,
    tipo_recebimento TEXT,
    exigir_emissao_nfce INTEGER,
    codigo_pdv TEXT,
    abrir_gaveta INTEGER,
    gerar_parcelas INTEGER,
    solicitar_dados_cartao INTEGER,
    codigo_interno INTEGER,
    tipo_pix INTEGER,
    conta_corrente_id TEXT
);

CREATE TABLE IF NOT EXISTS plano_pagamento (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    codigo_interno INTEGER,
    quantidade_parcelas INTEGER,
    intervalo_dias INTEGER,
    tipo_intervalo INTEGER,
    condicao_pagamento TEXT,
    desconto_padrao NUMERIC
);

CREATE TABLE IF NOT EXISTS plano_pagamento_titulo (
    id TEXT PRIMARY KEY,
    plano_pagamento_id TEXT,
    titulo_id TEXT
);

CREATE TABLE IF NOT EXISTS conta_corrente (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    chave_pix TEXT,
    banco_api_credencial_id TEXT
);

CREATE TABLE IF NOT EXISTS banco_api_credencial (
    id TEXT PRIMARY KEY,
    empresa_id TEXT,
    banco TEXT,
    apelido TEXT,
    ambiente INTEGER,
    client_id TEXT,
    client_secret_protegido TEXT,
    ativo INTEGER
);

CREATE TABLE IF NOT EXISTS credenciadora_cartao (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    cnpj TEXT
);

CREATE TABLE IF NOT EXISTS vale_credito (
    codigo_interno INTEGER,
    numero TEXT,
    cliente_id TEXT,
    empresa_id TEXT,
    valor NUMERIC,
    valor_original NUMERIC,
    situacao TEXT
);

-- Fiscal
CREATE TABLE IF NOT EXISTS ncm (
    id TEXT PRIMARY KEY,
    codigo TEXT,
    ex TEXT,
    tipo TEXT,
    descricao TEXT,
    imp_federal NUMERIC,
    imp_importado NUMERIC,
    imp_estadual NUMERIC,
    imp_municipal NUMERIC,
    dt_inicial TEXT,
    dt_final TEXT,
    chave TEXT,
    versao TEXT
);

CREATE TABLE IF NOT EXISTS tributo (
    id TEXT PRIMARY KEY,
    descricao TEXT
);

CREATE TABLE IF NOT EXISTS tipo_movimentacao (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    mensagem_fiscal_id TEXT,
    nfe_natureza_operacao TEXT,
    codigo_interno TEXT
);

CREATE TABLE IF NOT EXISTS tributo_tipo_mov (
    id TEXT PRIMARY KEY,
    tipo_movimentacao_id TEXT,
    tributo_id TEXT
);

CREATE TABLE IF NOT EXISTS tributo_tipo_mov_sai (
    id TEXT PRIMARY KEY,
    tributo_tipo_mov_id TEXT,
    uf TEXT,
    cst_icms TEXT,
    cst_pis TEXT,
    aliq_pis_dif NUMERIC,
    cst_cofins TEXT,
    aliq_cofins_dif NUMERIC,
    cst_ipi TEXT,
    cfop TEXT,
    modelo TEXT,
    aliquota_icms NUMERIC,
    aliquota_icms_interno NUMERIC,
    reducao_bc_icms NUMERIC,
    reducao_bc_icms_st NUMERIC,
    icms_regra_fiscal_id TEXT,
    piscofins_regra_fiscal_id TEXT,
    aliquota_icms_interestadual NUMERIC,
    aliquota_icms_uf_dest NUMERIC,
    empresa_id TEXT
);

CREATE TABLE IF NOT EXISTS regra_fiscal (
    id TEXT PRIMARY KEY,
    descricao TEXT,
    tipo INTEGER,
    gerar_icms INTEGER,
    gerar_credito_icms INTEGER,
    gerar_icms_st INTEGER,
    tipo_calculo_pis_cofins INTEGER,
    gerar_partilha_icms INTEGER,
    ocultar_aliquotas_nf INTEGER,
    informar_beneficio_fiscal INTEGER,
    descontar_icms_base_pis_cofins INTEGER
);

CREATE TABLE IF NOT EXISTS classificacao_tributaria (
    codigo_classificacao_tributaria TEXT PRIMARY KEY,
    descricao_codigo_classificacao_tributaria TEXT,
    codigo_situacao_tributaria TEXT,
    descricao_situacao_tributaria TEXT,
    exige_tributacao INTEGER,
    reducao_bc_cst INTEGER,
    reducao_aliquota INTEGER,
    transferencia_credito INTEGER,
    diferimento INTEGER,
    monofasica INTEGER,
    credito_presumido_ibs_zfm INTEGER,
    ajuste_competencia INTEGER,
    percentual_reducao_ibs NUMERIC,
    percentual_reducao_cbs NUMERIC,
    tributacao_regular INTEGER,
    credito_presumido INTEGER,
    estorno_credito INTEGER,
    tributacao_monofasica_normal INTEGER,
    tributacao_monofasica_sujeita_retencao INTEGER,
    tributacao_monofasica_retida_anteriormente INTEGER,
    tributacao_monofasica_combustivel_diferimento INTEGER,
    tipo_aliquota TEXT,
    nfe INTEGER,
    nfce INTEGER,
    cte INTEGER,
    cteos INTEGER,
    bpe INTEGER,
    nf3e INTEGER,
    nfcom INTEGER,
    nfse INTEGER,
    bpe_tm INTEGER,
    bpe_ta INTEGER,
    nfag INTEGER,
    nfs_via INTEGER,
    nfabi INTEGER,
    nfgas INTEGER,
    dere INTEGER,
    numero_anexo TEXT,
    url_legislacao TEXT
);
