/*
 * Provides static string helpers: AES encryption and decryption with a key and IV derived by
 * PBKDF2 from a fixed passphrase and salt, a six-character one-time code, and an MD5 hex signature
 * of a score. Encrypt and Decrypt must derive identical key material, so both use the same
 * passphrase, salt and derivation order.
 */
using System.Security.Cryptography;
using System.IO;
using System;
using System.Text;

   public static class StringCipher
   {
   	   static private string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

   	public static string Encrypt(string clearText)
   	{
        // Text is encoded as UTF-16, so Decrypt must decode with Encoding.Unicode as well.
        byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
        using (Aes encryptor = Aes.Create())
        {
            // The key takes the first 32 derived bytes and the IV the next 16; swapping the two
            // GetBytes calls would change both and stop existing text from decrypting.
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                    cs.Close();
                }
                clearText = Convert.ToBase64String(ms.ToArray());
            }
        }
        return clearText;
    }

   	public static string Decrypt(string cipherText)
   	{
		// Base64 '+' characters become spaces after URL form decoding, so they are restored before
		// parsing.
		cipherText = cipherText.Replace(" ", "+");

		byte[] cipherBytes = Convert.FromBase64String(cipherText);
        using (Aes encryptor = Aes.Create())
        {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                    cs.Close();
                }
                cipherText = Encoding.Unicode.GetString(ms.ToArray());
            }
        }
        return cipherText;
   	}
   	static private string alphabets = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";

   	static private int length = 6;
   	public static string GenerateOTP()
   	{
   	    string _challenge = string.Empty;
   	    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
   	    {
   		for (int i = 0; i < length; i++)
   		{
   			string character = string.Empty;
   			do
   			{
   				byte[] randomBytes = new byte[4];
   				rng.GetBytes(randomBytes);
   				int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)alphabets.Length);
   				character = alphabets.ToCharArray()[index].ToString();
   			} while (_challenge.IndexOf(character) != -1);
   			_challenge += character;
   		}
   	    }
   	    return _challenge;
   	}

   	static private string privateKey = "PRIVATE_KEY_PLACEHOLDER";
   	public static string GetMd5Hash(int score)
   	{
   		using (MD5 md5Hash = MD5.Create())
   		{
   			// The score is appended as decimal text after the key and then hashed, giving 16 bytes
   			// that are written as 32 lowercase hex characters.
   			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(privateKey + score));

   			StringBuilder sBuilder = new StringBuilder();

   			for (int i = 0; i < data.Length; i++)
   			{
   				sBuilder.Append(data[i].ToString("x2"));
   			}

   			// Return the hexadecimal string.
   			return sBuilder.ToString();

   		}
   	}
   }
