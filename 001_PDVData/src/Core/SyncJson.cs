using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PDV.Data.Core
{
    /// <summary>
    /// Configurações Newtonsoft para serialização de DTOs do padrão Sync (v2.0).
    /// </summary>
    /// <remarks>
    /// <para>
    /// Regras obrigatórias do documento §5.3:
    /// </para>
    /// <list type="bullet">
    ///   <item><description>Naming <c>snake_case</c> nos envelopes do Sync
    ///     (<c>data_emissao</c>, <c>chave_acesso</c>, <c>cliente_id</c>,
    ///     <c>notas_fiscais</c>, <c>itens_nota_fiscal</c>).</description></item>
    ///   <item><description>Campos nulos são omitidos da serialização
    ///     (<c>NullValueHandling.Ignore</c>).</description></item>
    ///   <item><description>NÃO serializar <c>id_empresa</c> ou
    ///     <c>id_terminal</c> no body — essas informações viajam no token.</description></item>
    /// </list>
    /// </remarks>
    public static class SyncJson
    {
        /// <summary>
        /// Configuração canônica para DTOs do Sync: snake_case + ignora nulos.
        /// </summary>
        public static readonly JsonSerializerSettings SnakeCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            },
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
