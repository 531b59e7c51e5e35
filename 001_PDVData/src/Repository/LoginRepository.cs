/*
 * Looks up users in the usuario table through Conexao.GetConexaoCad, either by login and senha
 * together or by senha alone. Both methods throw on missing input before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;

namespace PDV.Data.Repository    
{ 
    public class LoginRepository
    {
        /// <summary>
        /// grupo_usuario_descricao is read from usuario itself, not joined from grupo_usuario.
        /// </summary>
        const string SQL_USUARIO = @"
            SELECT id, nome, login, senha, grupo_usuario_descricao as GrupoUsuarioDescricao, grupo_usuario_id as GrupoUsuarioId, conta_corrente_padrao_id as ContaCorrentePadraoId
            FROM usuario";
        
        const string FILTRO_USUARIO = @" WHERE login = @Login and senha = @Senha";

        public IEnumerable<Usuario> Login(Usuario operador)
        {
            if (string.IsNullOrEmpty(operador.Login))
            {
                throw new Exception("Usuário não informado");
            }
            
            if (string.IsNullOrEmpty(operador.Senha))
            {
                throw new Exception("Senha não informada");
            }

            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_USUARIO);
            sql.AppendLine(FILTRO_USUARIO);            
            return dbConnection.Query<Usuario>(sql.ToString(), operador, buffered: true);
        }     

        public Usuario GetUsuarioBySenha(string senha)
        {
            if (string.IsNullOrEmpty(senha))
            {
                throw new Exception("Nenhuma senha informada");
            }
            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_USUARIO);
            sql.AppendLine(" WHERE senha = @Senha"); 
            // Several users can share a senha. Only the first is returned, or null when none
            // match.
            var usuario = dbConnection.Query<Usuario>(sql.ToString(), new { Senha = senha }, buffered: true);
            if (usuario == null)
            {
                return null;
            }
            return usuario.FirstOrDefault();
        }  
    }
}
