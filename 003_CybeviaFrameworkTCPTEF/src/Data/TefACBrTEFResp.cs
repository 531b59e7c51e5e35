namespace Cybevia.Framework.TCP.TEF.Data
{
    /// <summary>
    /// Resposta do gerenciador TEF entregue ao fim da transação; nenhum membro é lido nesta parte.
    /// </summary>
    public class TefACBrTEFResp
    {
    }
}
