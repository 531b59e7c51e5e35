namespace Cybevia.Framework.TCP.TEF.Enums
{
    public enum TefModalidadePagamento 
    {
        /// <summary>
        /// Later members are numbered implicitly, 1 to 4; inserting one renumbers those after it.
        /// </summary>
        NaoDefinido = 0,
        /// <summary>
        /// Crédito ou Débito
        /// </summary>
        Cartao,
        /// <summary>
        /// Utilizado apenas para saque. Nome obsoleto
        /// </summary>
        Dinheiro, 
        Cheque,
        CarteiraVirtual // Private Label,
    }
}
