/*
 * Encrypts and decrypts strings with AES in ECB mode, turning text into Base64 ciphertext and
 * back. Both methods build the key the same way, from the UTF-8 bytes of the first 16 characters
 * of the key string. A value encrypted with one key string therefore decrypts only with a key
 * string whose first 16 characters give the same bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class AESCoder
{
    public AESCoder() { }

    public static string AESEncrypt(string input, string key)
    {
        // Null or empty input returns null without touching the key, so an empty payload never
        // reaches the cipher.
        if (string.IsNullOrEmpty(input))
            return null;

        // Substring throws ArgumentOutOfRangeException for a key shorter than 16 characters.
        // Sixteen ASCII characters give 16 bytes, a 128-bit key. Characters that take several
        // UTF-8 bytes make the array longer, and AES accepts only 16, 24 or 32 byte keys.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 16));

        using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
        {
            aes.Key = bytes;
            aes.Mode = CipherMode.ECB;

            // ECB does not use the IV, so the IV passed here does not change the output. Padding
            // stays at the PKCS7 default, so 5 bytes of text become one 16-byte block, which is 24
            // Base64 characters.
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(input);
                    }

                    // Disposing the writer closes the CryptoStream, which writes the final padded
                    // block. Reading ms before that would miss it, and ToArray still works on the
                    // closed MemoryStream.
                    byte[] output = ms.ToArray();

                    return Convert.ToBase64String(output);
                }
            }
        }

    }

    public static string AESDecrypt(string input, string key)
    {
        if (string.IsNullOrEmpty(input))
            return null;

        // Throws FormatException when input is not valid Base64.
        byte[] inputBytes = Convert.FromBase64String(input);

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 16));

        using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
        {
            aes.Key = bytes;
            aes.Mode = CipherMode.ECB;

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (MemoryStream ms = new MemoryStream(inputBytes))
            {
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }
    }
}
