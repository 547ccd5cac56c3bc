using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Api
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = WebApplication.Create(args);

            // Criado uma vez na partida: grava o modelo de Config.json na primeira vez, ou
            // criptografa a senha marcada com Recalcular.
            Bll.BllControle bllControle = new();

            app.MapGet("/sgdb/{serial}", (string serial, HttpRequest request) =>
            {
                if (!bllControle.ValidaToken(request.Headers["token"].ToString()))
                    return Results.Unauthorized();

                Model.Cliente cliente = bllControle.GetSGDBBySerial(serial);
                if (cliente == null)
                    return Results.NotFound();

                return Results.Text(JsonConvert.SerializeObject(cliente), "application/json");
            });

            app.Run();
        }
    }
}
