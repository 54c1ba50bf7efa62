using System;
using System.Security.Cryptography;
using System.Text;

namespace MELNERIO
{
	/// <summary>
	/// The protocol's encoding: AES-128 in CBC mode with PKCS7 padding, the text's UTF-8 bytes in
	/// and Base64 text out. The key's UTF-8 bytes are both key and IV, so the same text and key
	/// always give the same result. A null key means the protocol's own key.
	/// </summary>
	public static class AES
	{
		private const string PROTOCOL_KEY = "Mel#Proto!Key128";

		public static string AESEncrypt128(string plainText, string key)
		{
			using (Aes aes = Create(key))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string AESDecrypt128(string encryptedText)
		{
			using (Aes aes = Create(null))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] cipher = Convert.FromBase64String(encryptedText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		private static Aes Create(string key)
		{
			byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? PROTOCOL_KEY);
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = keyBytes;
			aes.IV = keyBytes;
			return aes;
		}
	}
}
