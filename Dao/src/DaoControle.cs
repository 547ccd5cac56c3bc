/*
 * Reads client database settings and access-token status from a control database reached through
 * ConexaoPG. The constructor builds that connection from Configuracao.ConexaoPG. Each lookup then
 * runs a parameterized query through RetornaDataSet and walks the returned rows with a
 * DataTableReader.
 */
using Model;
using System;
using System.Data;
using System.Data.Common;

namespace Dao
{
    public class DaoControle
    {
        private Configuracao configuracao;
        /// <summary>
        /// Created once per DaoControle and shared by both lookups; each query still opens its own
        /// connection.
        /// </summary>
        private ConexaoPG conpg;

        public DaoControle(Configuracao config)
        {
            configuracao = config;            
            conpg = new ConexaoPG(configuracao.ConexaoPG);
        }

        /// <summary>
        /// Returns null when the serial matches no row; an error is thrown to the caller.
        /// </summary>
        public Cliente GetSGDBBySerial(string serial)
        {
            Cliente result = null;
            try
            {                
                string sql = @"SELECT b.nome cliente, c.descricao tpsgdb, c.sigla, servidor, porta, usuario, senha, databasename
                                FROM sistema.conexoes a
                                inner join sistema.cliente b on a.id_cliente = b.id
                                inner join sistema.tiposgdb c on a.id_tiposgdb = c.id
                                WHERE B.NSERIE = @NSERIE";

                // The serial is sent as a string parameter of size 50, so an empty serial becomes
                // NULL in RetornaDataSet and matches no row.
                var parameter = new Npgsql.NpgsqlParameter[] { 
                    new Npgsql.NpgsqlParameter("@NSERIE", DbType.String, 50) { Value = serial } 
                };

                DataTableReader tbRec = conpg.RetornaDataSet(sql, parameter).CreateDataReader();
                while (tbRec.Read())
                {
                    // The joins return one row per connection of the matched client, so the client
                    // name is read only from the first row.
                    if(result == null) { 
                        result = new Cliente();
                        result.Nome = tbRec["cliente"].ToString();
                    }

                    // Each row adds one SGDB. Senha is copied exactly as read, which is the form
                    // ConexaoPG later hands to Security.DecryptData. For example, a serial with
                    // three connection rows gives one Cliente with three entries in Bancos.
                    result.Bancos.Add(new SGDB
                                      {
                                          Host = tbRec["servidor"].ToString(),
                                          Porta = tbRec["porta"].ToString(),
                                          Usuario = tbRec["usuario"].ToString(),
                                          Senha = tbRec["senha"].ToString(),
                                          Database = tbRec["databasename"].ToString(),
                                          TipoSGDB = tbRec["tpsgdb"].ToString()
                                      });
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when at least one row in CONTROLE.ACESSO is active and has exactly
        /// this token.
        /// </summary>
        public bool ValidaToken(string token)
        {
            string sql = "SELECT COUNT(1) REG FROM CONTROLE.ACESSO WHERE ATIVO = TRUE AND ACESSTOKEN = @ACESSTOKEN";
            var parameter = new Npgsql.NpgsqlParameter[] { new Npgsql.NpgsqlParameter("@ACESSTOKEN", DbType.String, 60) { Value = token } };
            try
            {
                DataTableReader tbRec = conpg.RetornaDataSet(sql, parameter).CreateDataReader();
                while (tbRec.Read())
                {
                    // COUNT returns a single row, so the loop body runs once and returns. The
                    // final false is reached only when no row comes back at all.
                    return Convert.ToInt32(tbRec["REG"]) > 0;
                }

                return false;
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
