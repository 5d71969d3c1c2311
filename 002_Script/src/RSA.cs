/*
 * Static RSA helpers that turn UTF-8 text into Base64 ciphertext and back, with keys given as XML
 * strings. The one-argument RSADecrypt uses the class's built-in private key.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
public class RSA
{
    private static string PRI_KEY = "YOUR_RSA_PRIVATE_KEY_XML";

    public static string RSAEncrypt(string publickey, string content)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(publickey);
            // The false argument selects PKCS#1 v1.5 padding, which RSADecrypt also uses. Input longer
            // than the key permits makes Encrypt throw.
            byte[] data = rsa.Encrypt(Encoding.UTF8.GetBytes(content), false);
            return System.Convert.ToBase64String(data);
        }
    }

    public static string RSADecrypt(string content)
    {
        return RSADecrypt(PRI_KEY, content);
    }

    public static string RSADecrypt(string privatekey, string content)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(privatekey); 
            byte[] data = rsa.Decrypt(System.Convert.FromBase64String(content), false);
            return Encoding.UTF8.GetString(data);
        }
    }


    public RSA()
    {

    }   
}
