/*
 * Runs the /sgdb endpoint in-process through WebApplicationFactory, after storing a client and an
 * active token, and expects 401 without the token header, 404 for an unknown serial and the client
 * as JSON otherwise.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Xunit;

namespace Testes
{
    public class ApiTestes
    {
        [Fact]
        public async Task GetSgdbPedeTokenAtivoEDevolveOCliente()
        {
            string serial = Guid.NewGuid().ToString("N"), token = Guid.NewGuid().ToString();
            Banco.InsereCliente(serial);
            Banco.Conexao().ExecutarQuery(Banco.InsereAcesso, Banco.Parametros("token", token, "ativo", true));
            // Config.json is written before the factory starts because Program builds its
            // BllControle, which reads the file, only once at startup.
            Banco.NovaBll();

            using WebApplicationFactory<Api.Program> fabrica = new();
            HttpClient http = fabrica.CreateClient();

            Assert.Equal(HttpStatusCode.Unauthorized, (await http.GetAsync("/sgdb/" + serial)).StatusCode);
            // As a default header, the token goes with both of the following requests.
            http.DefaultRequestHeaders.Add("token", token);
            Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/sgdb/serial-desconhecido")).StatusCode);
            Model.Cliente cliente = JsonConvert.DeserializeObject<Model.Cliente>(await http.GetStringAsync("/sgdb/" + serial));
            Assert.Equal("Cliente A", cliente.Nome);
            Assert.Equal(2, cliente.Bancos.Count);
        }
    }
}
