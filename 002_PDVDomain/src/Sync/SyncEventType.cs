/*
 * String constants naming the kind of change a sync event describes: sale finalised or cancelled,
 * coupon cancelled, NFC-e and NF-e authorisation and rejection, NF-e contingency and cancellation,
 * cash register opened or closed, Sangria, Suprimento, title movements, deferred receipts, stock
 * reversal, permission tokens, Ping and ResumoOutbox. Each value equals its constant name, so the
 * wire text and the identifier match.
 */
namespace PDV.Domain.Sync
{
    public static class SyncEventType
    {
        public const string VendaFinalizada = "VendaFinalizada";
        public const string CupomCancelado = "CupomCancelado";
        public const string NFCeAutorizada = "NFCeAutorizada";
        public const string NFCeRejeitada = "NFCeRejeitada";
        public const string NFeRejeitada = "NFeRejeitada";
        public const string NFeAutorizada = "NFeAutorizada";
        public const string NFeContingenciaEmitida = "NFeContingenciaEmitida";
        public const string NFeContingenciaRegularizada = "NFeContingenciaRegularizada";
        public const string NFeCancelada = "NFeCancelada";
        public const string VendaCancelada = "VendaCancelada";
        public const string CaixaAberto = "CaixaAberto";
        public const string CaixaFechado = "CaixaFechado";
        public const string Sangria = "Sangria";
        public const string Suprimento = "Suprimento";
        public const string TituloMovimento = "TituloMovimento";
        public const string RecebimentoAPrazo = "RecebimentoAPrazo";
        public const string EstoqueEstornado = "EstoqueEstornado";
        public const string PermissaoToken = "PermissaoToken";
        public const string Ping = "Ping";
        public const string ResumoOutbox = "ResumoOutbox";
    }
}
