/*
 * Builds a PostgreSQL connection string from an SGDB record and runs SQL against that database,
 * opening a new NpgsqlConnection for every call. RetornaDataSet fills and returns a DataSet from a
 * query, and ExecutarQuery runs a statement only for its effects. Both take optional Npgsql
 * parameters and a command type, and both rethrow failures as a plain Exception carrying the
 * original message.
 */
using Npgsql;
using System;
using System.Data;
using System.Data.Common;
using Util;

namespace Dao
{
    public class ConexaoPG
    {
        /// <summary>
        /// Set once by the constructor and read by both query methods; no connection stays open
        /// between calls.
        /// </summary>
        private string StringDeConexao = "";

        public ConexaoPG(Model.SGDB sgdb)
        {
            // The stored password passes through Security.DecryptData before it goes into the
            // string, so SGDB.Senha must hold the form that method accepts.
            StringDeConexao = string.Format("Server={0};Port={1};Database={2};User Id={3}; Password={4}", sgdb.Host, sgdb.Porta, sgdb.Database, sgdb.Usuario, Security.DecryptData(sgdb.Senha));
        }

        public override string ToString()
        {
            return StringDeConexao;
        }

        /// <summary>
        /// Returns null without contacting the database when sql is null; otherwise returns a
        /// DataSet with one table per result set the command produces.
        /// </summary>
        public DataSet RetornaDataSet(string sql, NpgsqlParameter[] Parametros = null, CommandType TipoDeComando = CommandType.Text)
        {
            DataSet ds;

            if (sql == null)
                return null;

            using (NpgsqlConnection con = new NpgsqlConnection(this.StringDeConexao))
            {
                try
                {
                    con.Open();
                    try
                    {
                        if (Parametros != null)
                        {
                            foreach (NpgsqlParameter p in Parametros)
                            {
                                // String parameters whose value is null or prints as empty are set
                                // to DBNull, so an empty string reaches PostgreSQL as SQL NULL.
                                // The caller's own parameter objects are changed in place.
                                if (p.DbType == DbType.String)
                                {
                                    if (p.Value == null)
                                        p.Value = DBNull.Value;
                                    else if (string.IsNullOrEmpty(p.Value.ToString()))
                                        p.Value = DBNull.Value;
                                }
                            }
                        }

                        NpgsqlCommand cmd = new NpgsqlCommand(sql, con);
                        cmd.CommandType = TipoDeComando;
                        // A timeout of zero means the command waits without limit, so long-running
                        // queries are never cut off by the client.
                        cmd.CommandTimeout = 0;

                        if (Parametros != null)
                        {
                            for (int ind = 0; ind < Parametros.Length; ind++)
                                cmd.Parameters.Add(Parametros[ind]);
                        }

                        ds = new DataSet();
                        NpgsqlDataAdapter Adaptador = new NpgsqlDataAdapter
                        {
                            SelectCommand = cmd
                        };
                        // Fill runs the select command on the connection that is already open and
                        // loads every returned row into the DataSet.
                        Adaptador.Fill(ds);

                        return ds;
                    }
                    catch (Exception ERROR_RETORNAR)
                    {
                        throw ERROR_RETORNAR;
                    }
                }
                catch (Exception ERRO_AO_ABRIR)
                {
                    throw new Exception(ERRO_AO_ABRIR.Message);
                }
                finally
                {
                    // Runs on both success and error, so the connection is closed before the
                    // enclosing using disposes it.
                    if (con.State != ConnectionState.Closed)
                        con.Close();
                }
            }
        }

        /// <summary>
        /// Unlike RetornaDataSet, this method neither maps empty strings to DBNull nor returns
        /// early when sql is null.
        /// </summary>
        public void ExecutarQuery(string sql, NpgsqlParameter[] Parametros = null, CommandType TipoDeComando = CommandType.Text)
        {
            try
            {
                using (NpgsqlConnection oConn = new NpgsqlConnection(this.StringDeConexao))
                {
                    oConn.Open();

                    NpgsqlCommand command = new NpgsqlCommand(sql, oConn);
                    command.CommandType = TipoDeComando;
                    command.CommandTimeout = 0;
                    if (Parametros != null)
                    {
                        for (int ind = 0; ind < Parametros.Length; ind++)
                            command.Parameters.Add(Parametros[ind]);
                    }
                    command.ExecuteNonQuery();

                    oConn.Close();
                }
            }
            catch (Exception ERRO_AO_ABRIR)
            {
                throw new Exception(ERRO_AO_ABRIR.Message);
            }
        }
    }
}
