using PDV.Data.Attributes;

namespace PDV.Data.Domain.Sistema
{
    /// <summary>
    /// Properties carrying ChaveINI map to keys of this INI section; ApiUsuario and ApiSenha have
    /// no key attribute.
    /// </summary>
    [SecaoINI("config_conexao")]
    public class ConfiguracaoConexaoLocal
    {
        /// <summary>
        /// Key spelling must match the INI file exactly; renaming a key here orphans existing
        /// files.
        /// </summary>
        [ChaveINI("api.server")]
        public string ApiServer { get; set; }

        /// <summary>
        /// Endereço do servidor.
        /// </summary>
        [ChaveINI("api.endereco_servidor")]
        public string ApiEnderecoServidor { get; set; }

        /// <summary>
        /// Porta da API.
        /// </summary>
        [ChaveINI("api.porta")]
        public string ApiPorta { get; set; }

        /// <summary>
        /// Usar conexão segura httpS.
        /// </summary>
        [ChaveINI("api.conexao_sergura")]
        public bool ApiConexaoSegura { get; set; }

        /// <summary>
        /// Banco de dados na API.
        /// </summary>
        [ChaveINI("api.banco_dados")]
        public string ApiBancoDados { get; set; }

        /// <summary>
        /// Usuário para acesso.
        /// </summary>
        public string ApiUsuario { get; set; }

        /// <summary>
        /// Senha do usuário para acesso.
        /// </summary>
        public string ApiSenha { get; set; }
    }
}
