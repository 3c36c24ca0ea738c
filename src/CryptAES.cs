using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption of the messages exchanged with the node (realtime) server: AES-256-CBC under the key
/// shared with the node, a fresh IV in front of the cipher text, the whole as base64.
/// </summary>
public static class CryptAES
{
    private static readonly byte[] NodeKey = SHA256.HashData(Encoding.UTF8.GetBytes("node message key"));

    public static string encryptForNode(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = NodeKey;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV, PaddingMode.PKCS7);
            byte[] data = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(data);
        }
    }

    /// <summary>The text again, or an empty string if the data is not a message of the node.</summary>
    public static string decryptForNode(string data)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(data ?? "");
            if (bytes.Length < 32)
            {
                return "";
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = NodeKey;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(bytes, 0, iv, 0, iv.Length);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, iv.Length, bytes.Length - iv.Length), iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (FormatException)
        {
            return "";
        }
        catch (CryptographicException)
        {
            return "";
        }
    }
}
