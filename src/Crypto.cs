using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the score service's queries and answers: AES with a random IV put before the cipher
/// text, Base64 out. The key is a placeholder, like the service's own keys.
/// </summary>
public static class Crypto
{
	const string Key = "YOUR_SCOREOID_ENCRYPTION_KEY";

	static byte[] KeyBytes()
	{
		return SHA256.HashData(Encoding.UTF8.GetBytes(Key));
	}

	public static string Encrypt(string plainText)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = KeyBytes();
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] all = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(all, 0);
			cipher.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}

	public static string Decrypt(string cipherText)
	{
		byte[] all = Convert.FromBase64String(cipherText);
		using (Aes aes = Aes.Create())
		{
			aes.Key = KeyBytes();
			byte[] iv = new byte[16];
			Array.Copy(all, iv, 16);
			byte[] cipher = new byte[all.Length - 16];
			Array.Copy(all, 16, cipher, 0, cipher.Length);
			return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
		}
	}
}
