using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Modules
{
	/// <summary>
	/// Text sealed with AES (CBC) under the key and IV given, then written in base64; the Url forms
	/// use the URL-safe base64 alphabet without padding, to sit in a link or a QR code.
	/// </summary>
	public class Base64str
	{
		private readonly Encoding _encoding;
		private readonly byte[] _key;
		private readonly byte[] _iv;

		public Base64str(string encodingName, byte[] key, byte[] iv)
		{
			_encoding = Encoding.GetEncoding(encodingName);
			_key = key;
			_iv = iv;
		}

		public string Encode(string text)
		{
			return Convert.ToBase64String(Transform(_encoding.GetBytes(text), true));
		}

		public string Decode(string base64)
		{
			return _encoding.GetString(Transform(Convert.FromBase64String(base64), false));
		}

		public string EncodeUrl(string text)
		{
			return Encode(text).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public string DecodeUrl(string base64Url)
		{
			string base64 = base64Url.Replace('-', '+').Replace('_', '/');
			return Decode(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
		}

		private byte[] Transform(byte[] data, bool isEncrypt)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				aes.IV = _iv;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				using (ICryptoTransform transform = isEncrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
				{
					return transform.TransformFinalBlock(data, 0, data.Length);
				}
			}
		}
	}
}
