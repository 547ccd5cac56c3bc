/*
 * Checks that a row written with ExecutarQuery can be read back with RetornaDataSet on the same
 * ConexaoPG, and that RetornaDataSet returns null for a null query.
 */
using System;
using System.Data;
using Xunit;

namespace Testes
{
    public class DaoTestes
    {
        [Fact]
        public void RetornaDataSetLeOQueExecutarQueryGravou()
        {
            Dao.ConexaoPG conpg = Banco.Conexao();
            string token = Guid.NewGuid().ToString();

            conpg.ExecutarQuery(Banco.InsereAcesso, Banco.Parametros("token", token, "ativo", false));
            DataTable tabela = conpg.RetornaDataSet("SELECT ativo FROM controle.acesso WHERE acesstoken = @token", Banco.Parametros("token", token)).Tables[0];

            Assert.Single(tabela.Rows);
            // The boolean column comes back as a bool.
            Assert.False((bool)tabela.Rows[0]["ativo"]);
            Assert.Null(conpg.RetornaDataSet(null));
        }
    }
}
