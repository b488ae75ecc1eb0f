using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptoXML
{
    /// <summary>
    /// Reads an XML file encrypted with AES-256-CBC, whose key and IV are the first 48 bytes that
    /// PBKDF2 (SHA-1, 1000 rounds) derives from the password, salted with the key text.
    /// </summary>
    public class XMLEncryptor
    {
        private readonly byte[] aesKey;
        private readonly byte[] aesIV;

        public XMLEncryptor(string key, string password)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(key), 1000))
            {
                aesKey = derive.GetBytes(32);
                aesIV = derive.GetBytes(16);
            }
        }

        /// <summary>
        /// Decrypts the file and reads its XML into a DataSet.
        /// </summary>
        public DataSet ReadEncryptedXML(string path)
        {
            DataSet ds = new DataSet();
            using (Aes aes = Aes.Create())
            using (FileStream file = File.OpenRead(path))
            using (CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(aesKey, aesIV), CryptoStreamMode.Read))
            {
                ds.ReadXml(crypto);
            }
            return ds;
        }
    }
}
