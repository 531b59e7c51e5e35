/*
 * Reads group-permission rows from grupo_usuario_permissao through Conexao.GetConexaoCad. All
 * three queries share one SELECT and differ only in the filter appended to it: no filter, a filter
 * by group, or a filter by group, tipo and objeto together.
 */
using System.Collections.Generic;
using System.Text;
using Dapper;
using PDV.Data.Core;
using PDV.Domain.Sistema;

namespace PDV.Data.Repository    
{ 
    public class GrupoUsuarioPermissaoRepository
    {
        /// <summary>
        /// Only grupo_usuario_id needs an alias. The id and permission flag columns rely on Dapper
        /// matching column names to GrupoUsuarioPermissao properties without regard to case.
        /// </summary>
        const string SQL_GRUPO_USUARIO_PERMISSAO = @"
            SELECT 
                id, grupo_usuario_id AS GrupoUsuarioId, tipo, objeto, alterar, incluir, excluir, liberar, confirmar 
            FROM 
                grupo_usuario_permissao";

        const string FILTRO_GRUPO_USUARIO_ID = @" WHERE grupo_usuario_id = @GrupoUsuarioId";

        const string FILTRO_PERMISSAO = @" 
            WHERE grupo_usuario_id = @GrupoUsuarioId AND tipo = @Tipo AND objeto = @Objeto";


        public IEnumerable<GrupoUsuarioPermissao> GetPermissoesByGrupoId(string grupoUsuarioId)
        {
            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_GRUPO_USUARIO_PERMISSAO);
            sql.AppendLine(FILTRO_GRUPO_USUARIO_ID); 
            return dbConnection.Query<GrupoUsuarioPermissao>(sql.ToString(), new { GrupoUsuarioId = grupoUsuarioId}, buffered: true);
        }  

        /// <summary>
        /// Looks up the permission of one group for one tipo/objeto pair. It returns default when
        /// the group has no row for that pair, and the first row if several match.
        /// </summary>
        public GrupoUsuarioPermissao GetPermissao(string grupoUsuarioId, string tipo, string objeto)
        {
            var dbConnection = Conexao.GetConexaoCad();
            var sql = new StringBuilder();
            sql.AppendLine(SQL_GRUPO_USUARIO_PERMISSAO);
            sql.AppendLine(FILTRO_PERMISSAO); 
            return dbConnection.QueryFirstOrDefault<GrupoUsuarioPermissao>
                (
                    sql.ToString(), 
                    new 
                    { 
                        GrupoUsuarioId = grupoUsuarioId,
                        Tipo = tipo,
                        Objeto = objeto
                    }
                );
        } 

        public IEnumerable<GrupoUsuarioPermissao> GetAll()
        {
            var dbConnection = Conexao.GetConexaoCad();            
            return dbConnection.Query<GrupoUsuarioPermissao>(SQL_GRUPO_USUARIO_PERMISSAO, buffered: true);
        }
    }
}
