/*
 * String constants for TEF operation states: EmAndamento, Aprovada, Persistida and Confirmada,
 * plus Negada, Falha, Timeout, Estornada, EstornoPendente and Resolvida. Each value equals its
 * name.
 */
namespace PDV.Domain.Vendas
{
    public static class TefOperacaoEstado
    {
        public const string EmAndamento = "EmAndamento";
        public const string Aprovada = "Aprovada";
        public const string Persistida = "Persistida";
        public const string Confirmada = "Confirmada";
        public const string Negada = "Negada";
        public const string Falha = "Falha";
        public const string Timeout = "Timeout";
        public const string Estornada = "Estornada";
        public const string EstornoPendente = "EstornoPendente";
        public const string Resolvida = "Resolvida";
    }
}
