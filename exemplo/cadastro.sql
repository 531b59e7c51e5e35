-- Cadastro de exemplo (empresa, configuração, operador, terminal, títulos, credencial PIX e dois produtos com seus tributos)
INSERT OR REPLACE INTO estado (id, uf, nome, aliq_ibs) VALUES ('35', 'SP', 'São Paulo', 0);
INSERT OR REPLACE INTO cidade (id, nome, codigo_ibge, uf) VALUES ('3550308', 'São Paulo', '3550308', 'SP');

INSERT OR REPLACE INTO empresa (id, nome_fantasia, razao_social, cnpj_cpf, ie_rg, cidade_id, regime_tributario, regime_especial_tributacao, tipo_pessoa, logradouro, numero, cep, bairro, uf)
VALUES ('E1', 'Mercado Exemplo', 'Mercado Exemplo Ltda', '11.222.333/0001-81', '111111111111', '3550308', 3, 0, 1, 'Rua das Flores', '100', '01001-000', 'Centro', 'SP');

INSERT OR REPLACE INTO banco_api_credencial (id, empresa_id, banco, apelido, ambiente, client_id, client_secret_protegido, ativo)
VALUES ('CRED1', 'E1', '756', 'Sicoob', 2, 'pdv-exemplo', '1uP+cvFNyqP+NbwOpCgSPKpPep0gaKovcLWJSo/pncA=', 1);
INSERT OR REPLACE INTO conta_corrente (id, descricao, chave_pix, banco_api_credencial_id) VALUES ('CC1', 'Caixa 01', '11222333000181', 'CRED1');

INSERT INTO configuracao (empresa_id, conta_corrente_padrao_id, certificado_local, certificado_senha, csc_numero, csc_id, mensagem_fiscal_padrao, tipo_movimentacao_padrao_pdv_id,
    credito_icms_aliquota, aliquota_pis, aliquota_cofins, titulo_padrao_id, titulo_abertura_caixa_padrao_id, tipo_caixa)
SELECT 'E1', 'CC1', 2, '24sgUuNvqqcd9TEaGM5EX79fO1ZFOJdT2u4h2h38J78=', 'CSC-EXEMPLO-0001', '000001', 'Obrigado pela preferencia', '1', 0, 0.65, 3.00, 1, 1, 1
WHERE NOT EXISTS (SELECT 1 FROM configuracao WHERE empresa_id = 'E1');

INSERT OR REPLACE INTO pdv_terminal (id, descricao, numero_pdv, permitir_orcamento, serie_fiscal_id, serie_fiscal_numero_inicial, serie_fiscal_serie, serie_fiscal_modelo)
VALUES ('1', 'Caixa 01', 1, 0, 'SF1', 100, 1, 65);

-- Operador e supervisor
INSERT OR REPLACE INTO grupo_usuario (id, descricao) VALUES ('G1', 'Operadores'), ('G2', 'Supervisores');
INSERT OR REPLACE INTO usuario (id, nome, login, senha, grupo_usuario_descricao, grupo_usuario_id, conta_corrente_padrao_id)
VALUES ('U1', 'Operador Caixa', 'caixa', '123', 'Operadores', 'G1', 'CC1'),
       ('U2', 'Supervisor', 'gerente', '999', 'Supervisores', 'G2', 'CC1');
INSERT OR REPLACE INTO grupo_usuario_permissao (id, grupo_usuario_id, tipo, objeto, alterar, incluir, excluir, liberar, confirmar)
VALUES ('GP1', 'G2', 'PDV', 'CancelarItem', 0, 0, 1, 0, 0);

-- Títulos (formas de pagamento)
INSERT OR REPLACE INTO titulo (id, descricao, tipo_titulo, tipo_recebimento, exigir_emissao_nfce, codigo_pdv, abrir_gaveta, gerar_parcelas, solicitar_dados_cartao, codigo_interno)
VALUES ('T1', 'Dinheiro', 'Dinheiro', 'AVista', 1, '1', 1, 0, 0, 1),
       ('T2', 'Cartão de crédito', 'CartaoCredito', 'AVista', 1, '2', 0, 0, 1, 2);
INSERT OR REPLACE INTO titulo (id, descricao, tipo_titulo, tipo_recebimento, exigir_emissao_nfce, codigo_pdv, abrir_gaveta, gerar_parcelas, solicitar_dados_cartao, codigo_interno, tipo_pix, conta_corrente_id)
VALUES ('T3', 'PIX', 'PagamentoInstantaneoPIX', 'AVista', 1, '3', 0, 0, 0, 3, 2, 'CC1');

-- Produtos e tributação
INSERT OR REPLACE INTO unidade (id, descricao, sigla) VALUES ('UN', 'Unidade', 'UN');
INSERT OR REPLACE INTO ncm (id, codigo, descricao, imp_federal, imp_importado, imp_estadual, imp_municipal)
VALUES ('N1', '10063021', 'Arroz', 13.45, 17.50, 7.00, 0),
       ('N2', '22021000', 'Refrigerante', 15.28, 20.10, 18.00, 0);
INSERT OR REPLACE INTO tipo_movimentacao (id, descricao, nfe_natureza_operacao, codigo_interno) VALUES ('TM1', 'Venda PDV', 'Venda de mercadoria', '1');
INSERT OR REPLACE INTO tributo (id, descricao) VALUES ('TR1', 'Tributado integralmente'), ('TR2', 'Substituição tributária');
INSERT OR REPLACE INTO tributo_tipo_mov (id, tipo_movimentacao_id, tributo_id) VALUES ('TTM1', 'TM1', 'TR1'), ('TTM2', 'TM1', 'TR2');
INSERT OR REPLACE INTO tributo_tipo_mov_sai (id, tributo_tipo_mov_id, uf, cst_icms, cst_pis, cst_cofins, cfop, modelo, aliquota_icms, aliquota_icms_uf_dest, reducao_bc_icms, reducao_bc_icms_st)
VALUES ('TTS1', 'TTM1', '', '000', '01', '01', '5102', '', 18, 0, 0, 0),
       ('TTS2', 'TTM2', 'SP', '010', '01', '01', '5405', '65', 18, 18, 0, 0);
INSERT OR REPLACE INTO produto (id, descricao, codigo_barra, codigo_interno, codigo_unidade, valor_venda, ncm, cest, tributo_id, percentual_mva, modalidade_bc, modalidade_bc_st)
VALUES ('P1', 'Arroz tipo 1 5kg', '7891000100103', 1, 'UN', 25.90, '10063021', NULL, 'TR1', 0, 4, 5),
       ('P2', 'Refrigerante cola 2L', '7891000100202', 2, 'UN', 9.50, '22021000', '0300700', 'TR2', 40, 4, 5);
