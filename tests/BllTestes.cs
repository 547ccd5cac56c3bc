using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace Testes
{
    public class BllTestes
    {
        [Fact]
        public void GetSGDBBySerialDevolveOClienteComSuasConexoes()
        {
            Dao.ConexaoPG conpg = Banco.Conexao();
            string serial = Guid.NewGuid().ToString("N");
            Model.SGDB[] bancos =
            {
                new() { Host = "srv-ms", Porta = "1433", Usuario = "sa", Senha = "s1", Database = "erp", TipoSGDB = "SQL Server" },
                new() { Host = "srv-pg", Porta = "5432", Usuario = "pg", Senha = "s2", Database = "web", TipoSGDB = "PostgreSQL" }
            };
            conpg.ExecutarQuery("INSERT INTO sistema.cliente (nome, nserie) VALUES (@nome, @nserie)", Banco.Parametros("nome", "Cliente A", "nserie", serial));
            foreach (Model.SGDB b in bancos)
            {
                conpg.ExecutarQuery(@"WITH tipo AS (INSERT INTO sistema.tiposgdb (descricao, sigla) VALUES (@tipo, @tipo) RETURNING id)
                    INSERT INTO sistema.conexoes (id_cliente, id_tiposgdb, servidor, porta, usuario, senha, databasename)
                    SELECT c.id, tipo.id, @servidor, @porta, @usuario, @senha, @databasename FROM sistema.cliente c, tipo WHERE c.nserie = @nserie",
                    Banco.Parametros("tipo", b.TipoSGDB, "servidor", b.Host, "porta", b.Porta, "usuario", b.Usuario, "senha", b.Senha, "databasename", b.Database, "nserie", serial));
            }

            Bll.BllControle bll = Banco.NovaBll();
            Model.Cliente cliente = bll.GetSGDBBySerial(serial);

            Assert.Equal("Cliente A", cliente.Nome);
            Assert.Equal(JsonConvert.SerializeObject(bancos), JsonConvert.SerializeObject(cliente.Bancos.OrderBy(b => b.Host)));
            Assert.Null(bll.GetSGDBBySerial("serial-desconhecido"));
        }

        [Fact]
        public void ValidaTokenAceitaSoUmTokenAtivo()
        {
            Dao.ConexaoPG conpg = Banco.Conexao();
            string ativo = Guid.NewGuid().ToString(), inativo = Guid.NewGuid().ToString();
            conpg.ExecutarQuery(Banco.InsereAcesso, Banco.Parametros("token", ativo, "ativo", true));
            conpg.ExecutarQuery(Banco.InsereAcesso, Banco.Parametros("token", inativo, "ativo", false));
            // Um token vazio ativo no banco não vale: o vazio segue como NULL.
            conpg.ExecutarQuery(Banco.InsereAcesso, Banco.Parametros("token", "", "ativo", true));

            Bll.BllControle bll = Banco.NovaBll();

            Assert.True(bll.ValidaToken(ativo));
            Assert.False(bll.ValidaToken(inativo));
            Assert.False(bll.ValidaToken(""));
        }

        [Fact]
        public void SemConfigGravaOModelo()
        {
            File.Delete(Banco.CaminhoConfig);

            new Bll.BllControle();

            string modelo = File.ReadAllText(Banco.CaminhoConfig);
            Assert.Equal(new Model.Configuracao().ToString(), modelo);
            Assert.Contains("\"Recalcular\": false", modelo);
        }

        [Fact]
        public void RecalcularCriptografaASenhaUmaVez()
        {
            Bll.BllControle bll = Banco.NovaBll();

            string gravado = File.ReadAllText(Banco.CaminhoConfig);
            Model.SGDB sgdb = JsonConvert.DeserializeObject<Model.Configuracao>(gravado).ConexaoPG;
            Assert.False(sgdb.Recalcular);
            Assert.Equal(Banco.Senha, Util.Security.DecryptData(sgdb.Senha));
            // Conecta com a senha gravada.
            Assert.False(bll.ValidaToken(Guid.NewGuid().ToString()));

            // Uma nova carga não criptografa de novo.
            new Bll.BllControle();
            Assert.Equal(gravado, File.ReadAllText(Banco.CaminhoConfig));
        }

        [Fact]
        public void ErroDoBanco()
        {
            Bll.BllControle bll = Banco.NovaBll("senha_errada");

            Assert.Throws<Exception>(() => bll.ValidaToken("token"));
            // GetSGDBBySerial devolve null no erro, como para um serial desconhecido.
            Assert.Null(bll.GetSGDBBySerial("serial"));
        }
    }
}
