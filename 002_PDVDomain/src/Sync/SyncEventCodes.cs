/*
 * Code strings for sync lifecycle events, grouped by hundreds: creation and sending in SYNC00x,
 * retries and purge in SYNC1xx, communication failures in SYNC2xx, validation in SYNC3xx,
 * duplicates in SYNC400 and dead letter in SYNC500.
 */
namespace PDV.Domain.Sync
{
    public static class SyncEventCodes
    {
        public const string Criado = "SYNC001";
        public const string EnvioIniciado = "SYNC003";
        public const string EnvioConcluido = "SYNC004";
        public const string ConfirmacaoRecebida = "SYNC005";
        public const string ProcessamentoConcluido = "SYNC006";
        public const string RetryExecutado = "SYNC100";
        public const string RetryAgendado = "SYNC101";
        public const string PurgaExecutada = "SYNC110";
        public const string FalhaComunicacao = "SYNC200";
        public const string Timeout = "SYNC201";
        public const string ApiIndisponivel = "SYNC202";
        public const string FalhaValidacao = "SYNC300";
        public const string PayloadInvalido = "SYNC301";
        public const string DuplicidadeDetectada = "SYNC400";
        public const string EnviadoDeadLetter = "SYNC500";
    }
}
