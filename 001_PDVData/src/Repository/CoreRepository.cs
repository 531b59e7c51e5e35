/*
 * Writes a record's synchronization status and error back to its own table, named by
 * Util.GetTableName, through the connection from Conexao.GetConexaoMov. The generic overload takes
 * the table from T, and the other takes it from a Type passed at run time.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Utils;

namespace PDV.Data.Repository    
{ 
    public class CoreRepository<T> 
    {
        public void AtualizarSituacaoSincronizacao(T registro)
        {     
            var tableName = Util.GetTableName<T>();
            var dbConnection = Conexao.GetConexaoMov();

            var sqlUpdate = $"UPDATE {tableName} SET sincronizacao_situacao = @SincronizacaoSituacao, sincronizacao_erro = @SincronizacaoErro WHERE id = @Id";

            // Dapper binds @SincronizacaoSituacao, @SincronizacaoErro and @Id from the record's
            // properties of those names. Zero affected rows means no row had that id, which is
            // raised as an ApplicationException.
            var linhasAfetadas = dbConnection.Execute(sqlUpdate, registro);

            if (linhasAfetadas == 0)
                throw new System.ApplicationException("Ocorreu um erro inesperado ao tentar atualizar a situacao de sincronizacao");
        }

        public void AtualizarSituacaoSincronizacao(System.Type type, object registro)
        {     
            var tableName = Util.GetTableName(type);
            var dbConnection = Conexao.GetConexaoMov();

            var sqlUpdate = $"UPDATE {tableName} SET sincronizacao_situacao = @SincronizacaoSituacao, sincronizacao_erro = @SincronizacaoErro WHERE id = @Id";

            var linhasAfetadas = dbConnection.Execute(sqlUpdate, registro);

            if (linhasAfetadas == 0)
                throw new System.ApplicationException("Ocorreu um erro inesperado ao tentar atualizar a situacao de sincronizacao");
        }
    }
}
