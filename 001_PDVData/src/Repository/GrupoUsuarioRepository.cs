/*
 * Reads user groups from grupo_usuario through Conexao.GetConexaoCad. A group is found either
 * directly by id or by joining usuario to find the group of a matching user. Each single-row
 * lookup returns the first match, or default when there is none.
 */
using System.Collections.Generic;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Sistema;

namespace PDV.Data.Repository    
{ 
    public class GrupoUsuarioRepository
    {
        const string SQL_GRUPO_USUARIO = "SELECT id, descricao FROM grupo_usuario";
        
        const string FILTRO_GRUPO_USUARIO_ID = @" WHERE id = @Id";
        

        const string FILTRO_USUARIO_CREDENCIAIS = @"
            SELECT gu.id, gu.descricao 
            FROM grupo_usuario gu
            INNER JOIN usuario u ON gu.id = u.grupo_usuario_id
            WHERE u.login = @Usuario AND u.senha = @Senha";

        const string FILTRO_USUARIO_SENHA = @"
            SELECT gu.id, gu.descricao 
            FROM grupo_usuario gu
            INNER JOIN usuario u ON gu.id = u.grupo_usuario_id
            WHERE u.senha = @Senha";

        public GrupoUsuario GetById(string id)
        {
            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_GRUPO_USUARIO);
            sql.AppendLine(FILTRO_GRUPO_USUARIO_ID); 
            // A null id is bound as an empty string rather than as a database null, and only the
            // first matching group is returned.
            return dbConnection.QueryFirstOrDefault<GrupoUsuario>(
                  sql.ToString(), new {Id = id ?? ""});
        }
        /// <summary>
        /// Joins usuario on grupo_usuario_id and filters on login and senha together. It returns
        /// the group of the first user for whom both values match.
        /// </summary>
        public GrupoUsuario GetUsuarioByCredentials(string usuario, string senha)
        {
            var dbConnection = Conexao.GetConexaoCad();      
            return dbConnection.QueryFirstOrDefault<GrupoUsuario>(
                FILTRO_USUARIO_CREDENCIAIS, new { Usuario = usuario, Senha = senha});
        }    

        /// <summary>
        /// Filters on senha alone. When several users share the same senha value, the group of
        /// whichever row the database returns first is used.
        /// </summary>
        public GrupoUsuario GetUsuarioByPassword(string senha)
        {
            var dbConnection = Conexao.GetConexaoCad();      
            return dbConnection.QueryFirstOrDefault<GrupoUsuario>(
                FILTRO_USUARIO_SENHA, new { Senha = senha});
        } 

        public IEnumerable<GrupoUsuario> GetAll()
        {
            var dbConnection = Conexao.GetConexaoCad();            
            return dbConnection.Query<GrupoUsuario>(SQL_GRUPO_USUARIO, buffered: true);
        }
        
    }
}
