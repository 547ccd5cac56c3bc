using System;
using System.IO;
using Newtonsoft.Json;

namespace Bll
{
    public class BllControle
    {
        Model.Configuracao configuracao { get; set; }

        public BllControle()
        {
            string caminho = $"{AppContext.BaseDirectory}/Config.json";
            // Config.json sits in the application's base directory; when it is absent, a default
            // Configuracao is used and its ToString text is written there, so later starts take
            // the read branch.
            if (!File.Exists(caminho))
            {
                Model.Configuracao configuracaoPadrao = new();
                configuracao = configuracaoPadrao;
                File.WriteAllText(caminho, configuracaoPadrao.ToString());
            }
            else
            {
                string json = File.ReadAllText(caminho);
                configuracao = JsonConvert.DeserializeObject<Model.Configuracao>(json)!;
                bool gravar = false;

                // Senha is encrypted only when Recalcular is true; clearing the flag and rewriting
                // the file stops the next construction from encrypting the already-encrypted value
                // again.
                if (configuracao.ConexaoPG != null && configuracao.ConexaoPG.Recalcular == true && !string.IsNullOrEmpty(configuracao.ConexaoPG.Senha))
                {
                    configuracao.ConexaoPG.Senha = Util.Security.EncryptData(configuracao.ConexaoPG.Senha);

                    configuracao.ConexaoPG.Recalcular = false;
                    gravar = true;
                }

                // The file is rewritten only when Senha changed; otherwise it is left untouched.
                if (gravar)
                {
                    File.Delete(caminho);
                    File.WriteAllText(caminho, configuracao.ToString());
                }
            }
        }

        public Model.Cliente? GetSGDBBySerial(string serial)
        {
            // Each call builds a fresh DaoControle from the configuration loaded in the
            // constructor.
            Dao.DaoControle daoControle = new (configuracao);

            return daoControle.GetSGDBBySerial(serial);
        }

        public bool ValidaToken(string token)
        {
            Dao.DaoControle daoControle = new (configuracao);

            return daoControle.ValidaToken(token);
        }
    }
}
