// Stand-in for the runtime's encryption: keys of 32 hex digits, AES-128 in ECB mode with
// PKCS7 padding, UTF-8 text and Base64 results.
using System;
using System.Security.Cryptography;
using System.Text;
namespace GeneXus.Encryption
{
	public static class Crypto
	{
		private static readonly string serverKey = GetEncryptionKey();

		public static string GetEncryptionKey( )
		{
			return RandomNumberGenerator.GetHexString(32);
		}

		public static string GetServerKey( )
		{
			return serverKey;
		}

		public static string Encrypt64( string text, string key )
		{
			using Aes aes = Aes.Create();
			aes.Key = Convert.FromHexString(key);
			return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(text ?? ""), PaddingMode.PKCS7));
		}

		/// <summary>The plain text, or "" when the text cannot be decrypted with the key.</summary>
		public static string Decrypt64( string text, string key )
		{
			try
			{
				using Aes aes = Aes.Create();
				aes.Key = Convert.FromHexString(key);
				return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(text ?? ""), PaddingMode.PKCS7));
			}
			catch ( Exception e ) when ( e is FormatException || e is CryptographicException || e is ArgumentException )
			{
				return "";
			}
		}
	}
}
