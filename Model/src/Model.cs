using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
    public class SGDB
    {
        public string Host { get; set; } = "";
        public string Porta { get; set; } = "";
        public string Database { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Senha { get; set; } = "";
        public string TipoSGDB { get; set; } = "";

        // Quando true, BllControle criptografa a Senha na próxima carga e grava false.
        public bool Recalcular { get; set; }
    }

    public class Configuracao
    {
        public SGDB ConexaoPG { get; set; } = new();

        /// <summary>
        /// Configurações em JSON indentado, a forma gravada em Config.json.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    public class Cliente
    {
        public string Nome { get; set; } = "";
        public List<SGDB> Bancos { get; set; } = new();
    }
}
