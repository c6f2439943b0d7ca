using System.IO;
using System.Security.Cryptography;

namespace Beldera.Gameserver
{
	/// <summary>
	/// Peers must use the same settings: Rijndael with a 256-bit block is not AES, whose block is
	/// fixed at 128 bits, so plain AES code cannot read this output.
	/// </summary>
	public static class Encryption
	{
		/// <summary>
		/// Encrypt the given string using Rijndael. The string can be decrypted using 
		/// Decrypt(). The key and IV parameters must match.
		/// </summary>
		/// <param name="prm_text_to_encrypt">The text to encrypt.</param>
		/// <param name="prm_key">The shared key, Base64 encoded.</param>
		public static string Encrypt(string prm_text_to_encrypt, string prm_key, string prm_iv)
		{
			string plainText = prm_text_to_encrypt;

			var aesAlg = new RijndaelManaged
			{
				Padding = PaddingMode.PKCS7,
				Mode = CipherMode.CBC,
				KeySize = 256,
				BlockSize = 256
			};

			//Key and initialization vector have to be the same for the encryptor and the decryptor.
			var keyBytes = System.Convert.FromBase64String(prm_key);
			// The IV must decode to 32 bytes to match the 256-bit block, and the key to a valid
			// Rijndael key length, or creating the transform throws.
			var ivBytes = System.Convert.FromBase64String(prm_iv);

			// Create an encryptor to perform the stream transform.
			ICryptoTransform encryptor = aesAlg.CreateEncryptor(keyBytes, ivBytes);

			// Create the streams used for encryption.
			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
			byte[] toEncrypt = System.Text.Encoding.UTF8.GetBytes(plainText);
			csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
			// This writes the PKCS7 padding, so the output is the UTF-8 length rounded up to the
			// next multiple of 32: 5 bytes give 32 and 32 bytes give 64.
			csEncrypt.FlushFinalBlock();
			byte[] encryptedtext = msEncrypt.ToArray();
			return System.Convert.ToBase64String(encryptedtext);
		}

		/// <summary>
		/// Decrypt the given string. Assumes the string was encrypted using 
		/// Encrypt(), using an identical key and IV.
		/// </summary>
		/// <param name="prm_text_to_decrypt">The text to decrypt.</param>
		/// <param name="prm_key">The shared key, Base64 encoded.</param>
		public static string Decrypt(string prm_text_to_decrypt, string prm_key, string prm_iv)
		{
			string cipherText = prm_text_to_decrypt;

			var aesAlg = new RijndaelManaged
			{
				Padding = PaddingMode.PKCS7,
				Mode = CipherMode.CBC,
				KeySize = 256,
				BlockSize = 256
			};

			//Key and initialization vector have to be the same for the encryptor and the decryptor.
			var keyBytes = System.Convert.FromBase64String(prm_key);
			var ivBytes = System.Convert.FromBase64String(prm_iv);

			// Create a decrytor to perform the stream transform.
			ICryptoTransform decryptor = aesAlg.CreateDecryptor(keyBytes, ivBytes);

			// Create the streams used for decryption.                
			byte[] inputArray = System.Convert.FromBase64String(cipherText);
			// Removing padding only shrinks the data, so a buffer the size of the ciphertext is
			// large enough.
			byte[] outputArray = new byte[inputArray.Length];
			var memoryStream = new MemoryStream(inputArray);

			var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
			// A wrong key or IV usually shows up here as a padding error. Only bytesRead bytes are
			// decoded, which leaves out the stripped padding.
			int bytesRead = cryptoStream.Read(outputArray, 0, outputArray.Length);
			return System.Text.Encoding.UTF8.GetString(outputArray, 0, bytesRead);
		}

		public static void GenerateKeyIV(out string key, out string IV)
		{
			var aesAlg = new RijndaelManaged
			{
				Padding = PaddingMode.PKCS7,
				Mode = CipherMode.CBC,
				KeySize = 256,
				BlockSize = 256
			};

			//Key and initialization vector have to be the same for the encryptor and the decryptor.
			aesAlg.GenerateKey();
			// With these sizes both values are 32 random bytes, which is 44 Base64 characters
			// each.
			aesAlg.GenerateIV();
			key = System.Convert.ToBase64String(aesAlg.Key);
			IV = System.Convert.ToBase64String(aesAlg.IV);
		}
	}
}
