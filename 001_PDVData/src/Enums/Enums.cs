/*
 * Defines small enumerations for pricing, discounts, XML folders, print choice, accounts, cash
 * movements, TEF, NFe environment and transfers; the DataAnnotations import supplies the display
 * names on the environment values.
 */
using System.ComponentModel.DataAnnotations;

namespace PDV.Data.Enums
{
    /// <summary>
    /// Tipo de preço de venda
    /// </summary>
    public enum TipoPreco
    {
        Varejo = 0,
        Atacado = 1,
        Promocao = 2
    }

    /// <summary>
    /// Tipo de forma de calculo para atacado
    /// </summary>
    public enum FormaCalculoAtacado
    {
        PorProduto = 0,
        ProdutoVenda = 1
    }

    public enum DescontoAcrescimo
    {
        Desconto = 0,
        Acrescimo = 1
    }

    public enum TipoDesconto
    {
        Valor = 0,
        Percentual = 1
    }

    public enum TipoDiretorioXML
    {
        Autorizados = 0,
        Cancelados = 1,
        Encerrados = 2,
        Eventos = 3,
        Docs = 4
    }

    public enum EscolhaImpressaoPDV
    {
        Nenhum = 0,
        Imprimir = 1,
        Visualizar = 2
    }

    public enum TipoContaCorrente
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member, and an
        /// uninitialised field of this type holds an unnamed value.
        /// </summary>
        Caixa =1,
        Banco = 2
    }

    public enum SituacaoMovimento
    {
        Aberto = 0,
        Fechado = 1
    }

    public enum TipoCaixa
    {
        Lote = 0
    }

    public enum GerenciadorTEF
    {
        Nenhum = 0,
        PayGo = 1
    }

    public enum TipoAmbienteNFe
    {
        /// <summary>
        /// The Display names give the accented labels that the plain identifiers cannot carry.
        /// </summary>
        [Display(Name = "Produção")]
        Producao = 0,
        [Display(Name = "Homologação")]
        Homologacao = 1
    }

    public enum TipoTransferencia
    {
        /// <summary>
        /// Also starts at 1, as does SituacaoTransferencia below, so zero is unnamed here too.
        /// </summary>
        Transferencia = 1,
        Suprimento = 2,
        Sangria = 3,
        Fechamento = 4
    }

    public enum SituacaoTransferencia
    {
        Aberto = 1,
        Confirmado = 2
    }

    public enum TipoSincronizacaoMovimento
    {
        Abertura = 0,
        Fechamento = 1
    }
}
