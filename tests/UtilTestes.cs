/*
 * Tests the Util helpers: DecryptData reversing EncryptData on non-ASCII text, the text
 * conversions on sample strings, and a Base64 round trip through a file.
 */
using System;
using System.IO;
using Xunit;

namespace Testes
{
    public class UtilTestes
    {
        [Fact]
        public void DecryptDataDesfazEncryptData()
        {
            string cifrado = Util.Security.EncryptData("senha ç");

            Assert.NotEqual("senha ç", cifrado);
            Assert.Equal("senha ç", Util.Security.DecryptData(cifrado));
        }

        [Fact]
        public void AjudantesDeTexto()
        {
            // The accents are removed, and ¿ comes out as a space.
            Assert.Equal("acao e PE ", Util.Utils.RemoveAcentosCaracteres("ação é PÉ¿"));
            // € has no code in ISO-8859-1, so it becomes ?.
            Assert.Equal("ação ?", Util.Utils.Utf8ToIso8859_1("ação €"));
            Assert.Equal("'a','b'", Util.Utils.ConvertStringArrayToString(new[] { "a", "b" }));
            // The message of the innermost exception is returned.
            Assert.Equal("interna", Util.Utils.GetMsgException(new Exception("externa", new Exception("meio", new Exception("interna")))));
        }

        [Fact]
        public void Base64ParaArquivoEDeVolta()
        {
            string pasta = Directory.CreateTempSubdirectory().FullName;
            string base64 = Convert.ToBase64String(new byte[] { 0, 1, 2, 255 });

            Assert.True(Util.Utils.Base64ToFile(base64, Path.Combine(pasta, "a.bin")));
            Assert.Equal(base64, Util.Utils.FileToBase64(pasta + "//a.bin"));
        }
    }
}
