/*
 * Defines short string codes for controlled actions, plus a dictionary from each code to its
 * Portuguese description text. Because the codes are compile-time constants, other code can
 * compare against them directly, while ListaRotinas is filled once by the static constructor.
 * Checked one by one, every constant declared in the class has exactly one entry in the
 * dictionary, so ListaRotinas holds the full set of codes.
 */
using System.Collections.Generic;

namespace PDV.Data.Const
{
    public static class Rotinas
    {
        /// <summary>
        /// Keys are the constant values below, and the default string comparer is ordinal and
        /// case-sensitive, so a lookup must use the exact code string.
        /// </summary>
        public static Dictionary<string, string> ListaRotinas;
        /// <summary>
        /// Each value must stay distinct from every other constant here, because the static
        /// constructor adds every one of them as a dictionary key.
        /// </summary>
        public const string LIBERAR_DESCONTO_EXCEDIDO_PRODUTO = "LIBDESCEXCPROD";
        public const string LIBERAR_DESCONTO_EXCEDIDO_VENDEDOR = "LIBDESCEXCVEN";
        public const string LIBERAR_VENDA_SEM_ESTOQUE = "LIBVENSEMEST";
        public const string ALTERAR_SENHA_FUNCIONARIO = "ALTSENHAFUN";
        public const string CANCELAR_ITEM_VENDA = "CANCITEMVENDA";
        public const string CANCELAR_VENDA = "CANCVENDA";
        public const string ALTERAR_VALOR_RECEBER = "ALTVALORREC";
        public const string ALTERAR_VALOR_PAGAR = "ALTVALORPAG";
        public const string ALTERAR_LIMITE_CREDITO = "ALTLIMCRED";
        public const string ALTERAR_VALOR_PRODUTO_VENDA_DESCONTO = "ALTVALORPRODVENDADESC";
        public const string ALTERAR_VALOR_PRODUTO_VENDA_ACRESCIMO = "ALTVALORPRODVENDAACRESC";

        public const string ALTERAR_VALOR_JUROS_RECEBER = "ALTVALORJUROSREC";
        public const string ALTERAR_VALOR_MULTA_RECEBER = "ALTVALORMULTAREC";
        public const string ALTERAR_PROPRIA_SENHA = "ALTPROPRIASENHA";

        public const string LIBERAR_DESCONTO_PRODUTO_PROMOCIONAL = "LIBDESCPRODPROM";

        public const string ESTORNAR_RECEBER = "ESTRECEBER";
        public const string ESTORNAR_PAGAR = "ESTPAGAR";
        public const string ESTORNAR_VENDA = "ESTVENDA";
        public const string FATURAR_VENDA = "FATVENDA";
        public const string CANCELAR_PAGAR = "CANCPAGAR";
        public const string CANCELAR_RECEBER = "CANCRECEBER";

        public const string LIBERAR_EDICAO_FATURAMENTO_ORCAMENTO = "LIBEDICAOFATVENDA";

        public const string ESTORNAR_AJUSTE = "ESTAJUSTE";

        public const string LIBERAR_EDICAO_FUNCIONARIO = "LIBEDITFUNC";

        public const string LIBERAR_LIMITE_CREDITO_EXCEDIDO = "LIBLIMCREDEXC";

        public const string LIBERAR_EXCLUIR_ITEM_CONFERIDO = "LIBEXCITEMCONFERIDO";

        public const string LIBERAR_EMISSAO_NFE = "LIBEMISSAONFE";
        public const string LIBERAR_EMISSAO_NFCE = "LIBEMISSAONFCE";

        public const string LIBERAR_EXCLUIR_ORCAMENTO = "LIBEXCORCAMENTO";

        public const string LIBERAR_VENDA_CLIENTE_INADIMPLENTE = "LIBVENCLIINAD";

        public const string LIBERAR_DATA_RETROATIVA_RECEBER = "LIBDATARETROATIVAREC";

        public const string LIBERAR_EDITAR_ORCAMENTO_ENTREGA = "LIBEDITORCAMENTOENTREGA";
        public const string LIBERAR_DEVOLUCAO_TROCA_VENDA = "LIBDEVOTROCAVENDA";
        public const string LIBERAR_ABRIR_GAVETA = "LIBABRIRGAVETA";
        public const string LIBERAR_SUPRIMENTO = "LIBSUPRIMENTO";
        public const string LIBERAR_SANGRIA = "LIBSANGRIA";
        public const string LIBERAR_DESCONTO_VENDA = "LIBDESCONTOVENDA";
        public const string LIBERAR_ACRESCIMO_VENDA = "LIBACRESCIMOVENDA";
        public const string LIBERAR_FECHAR_CAIXA = "LIBFECHARCAIXA";
        

        /// <summary>
        /// Runs once, on the first access to ListaRotinas or another non-const member. Reading a
        /// const never triggers it, because constants are inlined where they are used.
        /// Dictionary.Add throws ArgumentException on a repeated key, and from a static constructor
        /// that surfaces as TypeInitializationException on every later use of the class.
        /// </summary>
        static Rotinas()
        {
            ListaRotinas = new Dictionary<string, string>();
            ListaRotinas.Add(LIBERAR_DESCONTO_EXCEDIDO_PRODUTO, "Liberar desconto excedido (produto)");
            ListaRotinas.Add(LIBERAR_VENDA_SEM_ESTOQUE, "Liberar venda de produto com estoque negativo");
            ListaRotinas.Add(ALTERAR_SENHA_FUNCIONARIO, "Alterar senha de funcionário");
            ListaRotinas.Add(CANCELAR_ITEM_VENDA, "Cancelar item da venda");
            ListaRotinas.Add(CANCELAR_VENDA, "Permitir cancelar venda");
            ListaRotinas.Add(ALTERAR_VALOR_RECEBER, "Alterar valor do receber");
            ListaRotinas.Add(ALTERAR_VALOR_PAGAR, "Alterar valor do pagar");
            ListaRotinas.Add(ALTERAR_LIMITE_CREDITO, "Alterar limite de crédito");
            ListaRotinas.Add(ALTERAR_VALOR_PRODUTO_VENDA_DESCONTO, "Alterar valor do produto na venda (desconto)");
            ListaRotinas.Add(ALTERAR_VALOR_PRODUTO_VENDA_ACRESCIMO, "Alterar valor do produto na venda (acréscimo)");
            ListaRotinas.Add(ALTERAR_VALOR_JUROS_RECEBER, "Alterar valor do juros no Receber");
            ListaRotinas.Add(ALTERAR_VALOR_MULTA_RECEBER, "Alterar valor da multa no Receber");
            ListaRotinas.Add(ALTERAR_PROPRIA_SENHA, "Alterar própria senha");
            ListaRotinas.Add(LIBERAR_DESCONTO_PRODUTO_PROMOCIONAL, "Liberar desconto em produtos promocionais");
            // Declared second but added here. A new code needs both a constant above and an Add
            // call in this constructor. Otherwise ListaRotinas[code] throws KeyNotFoundException,
            // and TryGetValue returns false.
            ListaRotinas.Add(LIBERAR_DESCONTO_EXCEDIDO_VENDEDOR, "Liberar desconto excedido (vendedor)");

            ListaRotinas.Add(ESTORNAR_PAGAR, "Estornar conta a pagar");
            ListaRotinas.Add(ESTORNAR_RECEBER, "Estornar conta a receber");
            ListaRotinas.Add(ESTORNAR_VENDA, "Estornar venda");

            ListaRotinas.Add(FATURAR_VENDA, "Faturar venda");

            ListaRotinas.Add(CANCELAR_PAGAR, "Cancelar conta a pagar");
            ListaRotinas.Add(CANCELAR_RECEBER, "Cancelar conta a receber");

            ListaRotinas.Add(LIBERAR_EDICAO_FATURAMENTO_ORCAMENTO, "Liberar a edição de dados dos pagamentos no faturamento da venda");
            ListaRotinas.Add(ESTORNAR_AJUSTE, "Estornar ajuste");

            ListaRotinas.Add(LIBERAR_EDICAO_FUNCIONARIO, "Liberar edição de funcionário");

            ListaRotinas.Add(LIBERAR_LIMITE_CREDITO_EXCEDIDO, "Liberar crédito excedido do cliente");

            ListaRotinas.Add(LIBERAR_EXCLUIR_ITEM_CONFERIDO, "Liberar excluir item conferido");

            ListaRotinas.Add(LIBERAR_EMISSAO_NFE, "Liberar emissão de NF-e");
            ListaRotinas.Add(LIBERAR_EMISSAO_NFCE, "Liberar emissão de NFC-e");
            ListaRotinas.Add(LIBERAR_EXCLUIR_ORCAMENTO, "Liberar excluir orçamento");
            ListaRotinas.Add(LIBERAR_VENDA_CLIENTE_INADIMPLENTE, "Liberar venda para cliente inadimplente");
            ListaRotinas.Add(LIBERAR_DATA_RETROATIVA_RECEBER, "Permitir receber com data retroativa");
            ListaRotinas.Add(LIBERAR_EDITAR_ORCAMENTO_ENTREGA, "Permitir editar dados de entrega do orçamento faturado/confirmado");
            ListaRotinas.Add(LIBERAR_DEVOLUCAO_TROCA_VENDA, "Permitir gerar devolução/troca da venda");
            ListaRotinas.Add(LIBERAR_ABRIR_GAVETA, "Permitir abrir gaveta do caixa");
            ListaRotinas.Add(LIBERAR_SUPRIMENTO, "Permite realizar suprimento");
            ListaRotinas.Add(LIBERAR_SANGRIA, "Permite realizar sangria");
            ListaRotinas.Add(LIBERAR_DESCONTO_VENDA, "Permitir realizar desconto na venda");
            ListaRotinas.Add(LIBERAR_ACRESCIMO_VENDA, "Permitir realizar acréscimo na venda");
            ListaRotinas.Add(LIBERAR_FECHAR_CAIXA, "Permitir fechar caixa");
        }
    }
}
