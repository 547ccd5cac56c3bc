using System;
using System.IO;
using Npgsql;
using Xunit;

// Os testes gravam o mesmo Config.json: nenhum roda em paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    /// <summary>
    /// O servidor PostgreSQL que test.sh sobe, lido do ambiente.
    /// </summary>
    public static class Banco
    {
        // O Config.json que BllControle lê, ao lado do assembly de testes.
        public static readonly string CaminhoConfig = Path.Combine(AppContext.BaseDirectory, "Config.json");

        public static readonly string Senha = Environment.GetEnvironmentVariable("PGPASSWORD");

        public static Model.SGDB Servidor(string senha)
        {
            return new Model.SGDB
            {
                Host = Environment.GetEnvironmentVariable("PGHOST"),
                Porta = Environment.GetEnvironmentVariable("PGPORT"),
                Database = Environment.GetEnvironmentVariable("PGDATABASE"),
                Usuario = Environment.GetEnvironmentVariable("PGUSER"),
                Senha = senha
            };
        }

        /// <summary>
        /// Grava Config.json com a senha em texto puro e Recalcular true, e carrega BllControle.
        /// </summary>
        public static Bll.BllControle NovaBll(string senha = null)
        {
            Model.SGDB sgdb = Servidor(senha ?? Senha);
            sgdb.Recalcular = true;
            File.WriteAllText(CaminhoConfig, new Model.Configuracao { ConexaoPG = sgdb }.ToString());
            return new Bll.BllControle();
        }

        public static Dao.ConexaoPG Conexao()
        {
            return new Dao.ConexaoPG(Servidor(Util.Security.EncryptData(Senha)));
        }

        /// <summary>
        /// Pares nome, valor em parâmetros do Npgsql.
        /// </summary>
        public static NpgsqlParameter[] Parametros(params object[] pares)
        {
            NpgsqlParameter[] parametros = new NpgsqlParameter[pares.Length / 2];
            for (int i = 0; i < parametros.Length; i++)
                parametros[i] = new NpgsqlParameter((string)pares[2 * i], pares[2 * i + 1]);

            return parametros;
        }

        /// <summary>
        /// Grava o cliente "Cliente A" com duas conexões de dois tipos e as devolve, ordenadas por Host.
        /// </summary>
        public static Model.SGDB[] InsereCliente(string serial)
        {
            Dao.ConexaoPG conpg = Conexao();
            Model.SGDB[] bancos =
            {
                new() { Host = "srv-ms", Porta = "1433", Usuario = "sa", Senha = "s1", Database = "erp", TipoSGDB = "SQL Server" },
                new() { Host = "srv-pg", Porta = "5432", Usuario = "pg", Senha = "s2", Database = "web", TipoSGDB = "PostgreSQL" }
            };
            conpg.ExecutarQuery("INSERT INTO sistema.cliente (nome, nserie) VALUES (@nome, @nserie)", Parametros("nome", "Cliente A", "nserie", serial));
            foreach (Model.SGDB b in bancos)
            {
                conpg.ExecutarQuery(@"WITH tipo AS (INSERT INTO sistema.tiposgdb (descricao, sigla) VALUES (@tipo, @tipo) RETURNING id)
                    INSERT INTO sistema.conexoes (id_cliente, id_tiposgdb, servidor, porta, usuario, senha, databasename)
                    SELECT c.id, tipo.id, @servidor, @porta, @usuario, @senha, @databasename FROM sistema.cliente c, tipo WHERE c.nserie = @nserie",
                    Parametros("tipo", b.TipoSGDB, "servidor", b.Host, "porta", b.Porta, "usuario", b.Usuario, "senha", b.Senha, "databasename", b.Database, "nserie", serial));
            }

            return bancos;
        }

        public const string InsereAcesso = "INSERT INTO controle.acesso (acesstoken, ativo) VALUES (@token, @ativo)";
    }
}
