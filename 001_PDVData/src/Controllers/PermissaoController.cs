/*
 * Decides whether a user group holds a given kind of permission on a named object. Each public
 * method finds a GrupoUsuario from credentials, loads that group's permission rows, takes the
 * first row whose Objeto matches, and reads the flag for the requested TipoPermissaoPDV. Every
 * failure, including bad credentials or a repository exception, is caught, written to the console
 * and returned as false, so callers only ever see granted or denied.
 */
using PDV.Data.Repository;
using PDV.Domain.Enum;
using PDV.Domain.Sistema;
using System;
using System.Linq;

namespace PDV.Data.Controllers
{
    public class PermissaoController
    {
        /// <summary>
        /// Both repositories are created with the controller and are used by both validation
        /// methods.
        /// </summary>
        private readonly GrupoUsuarioRepository _grupoUsuarioRepository = new GrupoUsuarioRepository();
        private readonly GrupoUsuarioPermissaoRepository _grupoUsuarioPermissaoRepository = new GrupoUsuarioPermissaoRepository();

        /// <summary>
        /// Valida se o usuário tem permissão para realizar uma ação específica
        /// </summary>
        /// <returns>True se o usuário tem permissão, False caso contrário</returns>
        /// TipoPermissao => Alterar = 0, Incluir = 1, Excluir = 2, Liberar = 3, Confirmar = 4
        public bool ValidarPermissao(string usuario, string senha, string objeto, TipoPermissaoPDV tipoPermissao)
        {
            try
            {
   
                GrupoUsuario grupo = _grupoUsuarioRepository.GetUsuarioByCredentials(usuario, senha);
                if (grupo == null)
                {
                    // The exception exists only to reach the catch below, so invalid credentials
                    // end as false, exactly like a missing permission.
                    throw new Exception("Usuário ou senha inválidos.");
                }

                var permissoes = _grupoUsuarioPermissaoRepository.GetPermissoesByGrupoId(grupo.Id);

                if (permissoes == null || !permissoes.Any())
                {
                    return false; // Usuário não tem permissões
                }

                // String == is an exact, case-sensitive comparison, so "Venda" does not match
                // "venda". If several rows share the same Objeto, only the first one returned by
                // the repository counts.
                var permissao = permissoes.FirstOrDefault(p => p.Objeto == objeto);

                if (permissao == null)
                {
                    return false; // Não encontrou a permissão específica
                }

                // Valida o tipo de permissão
                return ValidarTipoPermissao(permissao, tipoPermissao);
            }
            catch (Exception ex)
            {                
                Console.WriteLine("Erro ao validar permissão: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as ValidarPermissao, but identifies the group by password alone,
        /// with no user name.
        /// </summary>
        public bool ValidarPermissaoCartao(string senha, string objeto, TipoPermissaoPDV tipoPermissao)
        {
            try
            {
                GrupoUsuario grupo = _grupoUsuarioRepository.GetUsuarioByPassword(senha);
                if (grupo == null)
                {
                    throw new Exception("Usuário ou senha inválidos.");
                }

                var permissoes = _grupoUsuarioPermissaoRepository.GetPermissoesByGrupoId(grupo.Id);

                if (permissoes == null || !permissoes.Any())
                {
                    return false; // Usuário não tem permissões
                }

                var permissao = permissoes.FirstOrDefault(p => p.Objeto == objeto);

                if (permissao == null)
                {
                    return false; // Não encontrou a permissão específica
                }

                // Valida o tipo de permissão
                return ValidarTipoPermissao(permissao, tipoPermissao);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao validar permissão: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Valida se a permissão específica está ativa
        /// </summary>
        private bool ValidarTipoPermissao(GrupoUsuarioPermissao permissao, TipoPermissaoPDV tipoPermissao)
        {
            // Maps the enum value to the boolean column of the same name; for example, Liberar
            // returns permissao.Liberar. Any value outside the five listed cases, such as a cast
            // integer, is denied.
            return tipoPermissao switch
            {
                TipoPermissaoPDV.Alterar => permissao.Alterar,
                TipoPermissaoPDV.Incluir => permissao.Incluir,
                TipoPermissaoPDV.Excluir => permissao.Excluir,
                TipoPermissaoPDV.Liberar => permissao.Liberar,
                TipoPermissaoPDV.Confirmar => permissao.Confirmar,
                _ => false
            };
        }
    }
}
