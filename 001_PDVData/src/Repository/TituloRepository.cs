/*
 * Reads payment-title rows from the titulo table through Dapper, and all three methods share one
 * SELECT whose aliases map the snake_case columns onto Titulo properties. Each method opens a
 * connection from Conexao.GetConexaoCad, appends an ordering or filter clause to that SELECT on
 * its own line, and runs the query.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PDV.Data.Repository
{
    public  class TituloRepository
    {
        /// <summary>
        /// Each alias must match a Titulo property name, or Dapper leaves that property unset.
        /// </summary>
        private const string SQL_TITULO = @"SELECT 
                            id, descricao, tipo_titulo as TipoTitulo, tipo_recebimento as TipoRecebimento, 
                            exigir_emissao_nfce as ExigirEmissaoNFCe, codigo_pdv as CodigoPDV, abrir_gaveta as AbrirGaveta, gerar_parcelas as GerarParcelas, solicitar_dados_cartao as SolicitarDadosCartao,
                            codigo_interno as CodigoInterno, tipo_pix as TipoPix, conta_corrente_id as ContaCorrenteId
                            FROM titulo";



        private const string SQL_FILTRO_TITULO_PADRAO = @"WHERE tipo_recebimento = 'AVista' AND tipo_titulo = 'Dinheiro'";
        /// <summary>
        /// This clause only orders the rows, highest codigo_pdv first; it filters nothing.
        /// </summary>
        private const string SQL_FILTRO_CODIGO_PDV = @"ORDER BY codigo_pdv DESC";


        public IEnumerable<Titulo> GetAllTitulos()
        {
            var con = Conexao.GetConexaoCad();
            var select = new StringBuilder();
            select.AppendLine(SQL_TITULO);
            select.AppendLine(SQL_FILTRO_CODIGO_PDV);
            return con.Query<Titulo>(select.ToString());
        }

        public Titulo GetTituloDinheiroPadrao()
        { 
            var con = Conexao.GetConexaoCad();
            var select = new StringBuilder();
            select.AppendLine(SQL_TITULO);
            select.AppendLine(SQL_FILTRO_TITULO_PADRAO);
            var titulos = con.Query<Titulo>(select.ToString());
            // Throws when no row has tipo_recebimento 'AVista' and tipo_titulo 'Dinheiro', so this
            // method never returns null.
            if(!titulos.Any())
            {
                throw new Exception("Nenhum título padrão encontrado");
            }
            // When several rows match, the first is taken, and the query sets no order among them.
            return titulos.FirstOrDefault();
        }


        public Titulo GetById(string id)
        {
            var con = Conexao.GetConexaoCad();
            var select = new StringBuilder();
            select.AppendLine(SQL_TITULO);
            string WHERE_BY_ID = @" WHERE
              id = @Id  ";
            select.AppendLine(WHERE_BY_ID);
            // A null id is sent as an empty string, and when no row matches, FirstOrDefault
            // returns null.
            var ID = new { Id = id ?? "" };
            return con.Query<Titulo>(select.ToString(), ID).FirstOrDefault();
        }
    }
}
