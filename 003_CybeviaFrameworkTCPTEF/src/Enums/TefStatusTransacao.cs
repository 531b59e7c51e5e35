/*
 * Lists transaction outcome codes with explicit values 0 to 5, and each Description text starts
 * with its member's number.
 */
using System.ComponentModel;

namespace Cybevia.Framework.TCP.TEF.Enums
{
    public enum TefStatusTransacao
    {
        /// <summary>
        /// Only member without a Description attribute.
        /// </summary>
        SucessoAutomatico = 0,
        [Description("1 - Confirmação Manual")]
        SucessoManual = 1,
        [Description("2 - Estorno, Erro na Impressão")]
        ErroImpressao = 2,
        [Description("3 - Estorno, Erro no Dispensador")]
        ErroDispesador = 3,
        [Description("4 - Estorno, Falta de Energia")]
        ErroEnergia = 4,
        [Description("5 - Estorno Manual")]
        ErroDiverso = 5
    }
}
