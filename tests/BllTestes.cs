/*
 * Tests BllControle against the live database. It covers looking up a client by serial, accepting
 * a token by its active flag, writing the Config.json template when the file is absent, encrypting
 * a password marked Recalcular only once, and raising exceptions on database errors. Each test
 * sets up Config.json itself, so the outcome does not depend on what earlier tests left in the
 * file.
 */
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
            // A new serial on each run keeps rows left by earlier runs from matching.
            string serial = Guid.NewGuid().ToString("N");
            Model.SGDB[] bancos = Banco.InsereCliente(serial);

            Bll.BllControle bll = Banco.NovaBll();
            Model.Cliente cliente = bll.GetSGDBBySerial(serial);

            Assert.Equal("Cliente A", cliente.Nome);
            // Both sides are sorted by Host, the order InsereCliente returns, and compared as
            // JSON, so every field of each connection must match, TipoSGDB included.
            Assert.Equal(JsonConvert.SerializeObject(bancos), JsonConvert.SerializeObject(cliente.Bancos.OrderBy(b => b.Host)));
            // An unknown serial gives null, not an exception.
            Assert.Null(bll.GetSGDBBySerial("serial-desconhecido"));
        }

        [Fact]
        public void ValidaTokenAceitaSoUmTokenAtivo()
        {
            Dao.ConexaoPG conpg = Banco.Conexao();
            // Random tokens keep rows from earlier runs from colliding with these.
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
            // With the file gone, the constructor takes the path that writes the template.
            File.Delete(Banco.CaminhoConfig);

            Bll.BllControle bll = new Bll.BllControle();

            string modelo = File.ReadAllText(Banco.CaminhoConfig);
            Assert.Equal(new Model.Configuracao().ToString(), modelo);
            Assert.Contains("\"Recalcular\": false", modelo);
            // Com o modelo vazio, a consulta falha ao conectar, não por referência nula.
            Assert.Throws<Exception>(() => bll.ValidaToken("token"));
        }

        [Fact]
        public void RecalcularCriptografaASenhaUmaVez()
        {
            Bll.BllControle bll = Banco.NovaBll();

            string gravado = File.ReadAllText(Banco.CaminhoConfig);
            Model.SGDB sgdb = JsonConvert.DeserializeObject<Model.Configuracao>(gravado).ConexaoPG;
            // Loading with Recalcular true leaves the file holding the encrypted password with the
            // flag cleared.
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
            // With a wrong password, every query fails to connect.
            Bll.BllControle bll = Banco.NovaBll("senha_errada");

            Assert.Throws<Exception>(() => bll.ValidaToken("token"));
            // O erro não se passa por um serial desconhecido.
            Assert.Throws<Exception>(() => bll.GetSGDBBySerial("serial"));
        }
    }
}
