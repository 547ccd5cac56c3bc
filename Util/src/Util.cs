/*
 * Holds static helpers shared by the program: a version string, a symmetric string encryptor and
 * decryptor, and text, exception and file conversions. Security's two methods must build the same
 * key and IV from the shared Chave field, or text made by EncryptData will not decrypt. The Utils
 * methods are independent and keep no state.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Linq;

namespace Util
{
    public class Dados
    {

        public Dados()
        {
        }


        //versao do Util
        public static string Versao = "V1.0";
    }

    public class Security
    {
        /// <summary>
        /// Both EncryptData and DecryptData derive the key and IV from this value, so changing it
        /// makes earlier ciphertext unreadable.
        /// </summary>
        private static string Chave = "CHAVE_SECRETA";

        public static string EncryptData(string textData)
        {
            var rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.PKCS7;
            rijndaelManaged.KeySize = 128;
            rijndaelManaged.BlockSize = 128;
            // Copies at most the first 16 UTF-8 bytes of Chave into a zeroed 16-byte array, so a
            // shorter value is padded with zeros and a longer one is cut; the same array serves as
            // both Key and IV.
            var byteKey = Encoding.UTF8.GetBytes(Chave);
            byte[] byteIv = new byte[16];
            var byteLength = byteKey.Length;
            if (byteLength > byteIv.Length)
            {
                byteLength = byteIv.Length;
            }

            Array.Copy(byteKey, byteIv, byteLength);
            rijndaelManaged.Key = byteIv;
            rijndaelManaged.IV = byteIv;
            ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
            byte[] inputBuffer = Encoding.UTF8.GetBytes(textData);
            // The result is Base64 so the ciphertext can be stored as text; DecryptData expects
            // this exact form.
            return Convert.ToBase64String(cryptoTransform.TransformFinalBlock(
                inputBuffer, 0, inputBuffer.Length));
        }

        public static string DecryptData(string EncryptedText)
        {
            var rijndaelManaged = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128
            };
            // Input that is not valid Base64 makes FromBase64String throw before any decryption is
            // attempted.
            var encryptedBytes = Convert.FromBase64String(EncryptedText);
            var byteKey = Encoding.UTF8.GetBytes(Chave);
            byte[] byteIv = new byte[16];
            var byteLength = byteKey.Length;
            if (byteLength > byteIv.Length)
            {
                byteLength = byteIv.Length;
            }

            // Must stay identical to the derivation in EncryptData.
            Array.Copy(byteKey, byteIv, byteLength);
            rijndaelManaged.Key = byteIv;
            rijndaelManaged.IV = byteIv;
            ICryptoTransform cryptoTransForm = rijndaelManaged.CreateDecryptor();
            byte[] decryptedData = cryptoTransForm.TransformFinalBlock(
                encryptedBytes, 0, encryptedBytes.Length);
            return Encoding.UTF8.GetString(decryptedData);
        }
    }

    public class Utils
    {
        public static string Utf8ToIso8859_1(string _value)
        {
            Encoding iso = Encoding.GetEncoding("ISO-8859-1");
            Encoding utf8 = Encoding.UTF8;

            byte[] utfBytes = utf8.GetBytes(_value);
            // Characters with no ISO-8859-1 form are swapped for the encoder's replacement
            // character, normally '?', so the conversion can lose data.
            byte[] isoBytes = Encoding.Convert(utf8, iso, utfBytes);
            _value = iso.GetString(isoBytes);

            return _value;
        }

        public static string RemoveAcentosCaracteres(string value)
        {
            // Position i here maps to position i in semAcento, so both strings must keep equal
            // length; '¿' becomes a space. Example: "ação" gives "acao".
            string comAcento = "ãõâêîôûáéíóúàèìòùüäçÃÕÂÊÎÔÛÁÉÍÓÚÀÈÌÒÙÜÄÇ¿";
            string semAcento = "aoaeiouaeiouaeiouuacAOAEIOUAEIOUAEIOUUAC ";
            for (int i = 0; i < comAcento.Length; i++)
            {
                // Replace already removes every occurrence, so this loop body runs at most once
                // per character.
                while (value.IndexOf(comAcento.Substring(i, 1)) >= 0)
                {
                    value = value.Replace(comAcento.Substring(i, 1), semAcento.Substring(i, 1));
                }
            }

            return value;
        }

        public static string ConvertStringArrayToString(string[] array)
        {
            //
            // Concatenate all the elements into a StringBuilder.
            //
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < array.Count(); i++)
            {
                string value = array[i];
                if (builder.Length == 0)
                {
                    // Wraps each element in single quotes and separates them with commas:
                    // {"a","b"} gives "'a','b'", and an empty array gives "".
                    builder.AppendFormat("'{0}'", value);
                }
                else
                {
                    builder.AppendFormat(",'{0}'", value);
                }
            }

            return builder.ToString();
        }

        public static string GetMsgException(Exception ex)
        {
            // Recurses to the innermost exception and returns only its message.
            if (ex.InnerException != null)
            {
                return GetMsgException(ex.InnerException);
            }

            return ex.Message;
        }


        /// <summary>
        /// converte base64 string em arquivo.
        /// </summary>
        /// <param name="base64Str">base64string</param>
        /// <param name="path">caminho do arquivo</param>
        public static bool Base64ToFile(string base64Str, string path)
        {
            File.WriteAllBytes(path, Convert.FromBase64String(base64Str));
            // Reports whether a file exists at path after the write.
            return new FileInfo(path).Exists;
        }

        /// <summary>
        /// converte file em base64 string.
        /// </summary>
        /// <param name="_path">caminho do arquivo</param>
        public static string FileToBase64(string _path)
        {
            _path = _path.Replace("\\", "/");
            // Turns backslashes into slashes and collapses doubled slashes: "C:\a\\b" becomes
            // "C:/a/b". A "//" found only at the very start does not trigger the loop and stays.
            while (_path.IndexOf("//") > 0)
            {
                _path = _path.Replace("//", "/");
            }

            byte[] _bytes = File.ReadAllBytes(_path);
            return Convert.ToBase64String(_bytes);
        }
    }
}
