using System;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace ZenraTra.Encryption
{
  public class AesException : Exception
  {
	  public AesException(string smsg) : base(smsg)
	  {
	  }
  }

	/// <summary>
	/// AES encryption of strings with a key derived from a password.
	/// The cipher text is base64 of: salt (8 bytes), IV (16 bytes), the encrypted UTF-8 text
	/// and an HMAC-SHA256 of all that goes before it (32 bytes). Its length is never a whole
	/// number of blocks, so RijndaelStream cannot take it for one of its own ciphers.
	/// </summary>
	public class Aes
	{
		/// <summary>
		/// Size of the AES key in bits.
		/// </summary>
		public enum KeySize
		{
			/// <summary>
			/// The enum value is the key size in bits; DeriveKeys divides it by 8, so 256 gives a
			/// 32-byte key.
			/// </summary>
			Bits128 = 128,
			Bits192 = 192,
			Bits256 = 256
		}

		const int cbSalt = 8;
		const int cbIV = 16;
		const int cbMac = 32;

		private KeySize eKeySize;
		private string sPassword;

		/// <summary>
		/// Constructor that takes the key size and the password.
		/// </summary>
		public Aes(KeySize eKeySize, string sPassword)
		{
			this.eKeySize = eKeySize;
			this.sPassword = sPassword;
		}

		/// <summary>
		/// Derive the cipher key and the HMAC key from the password and the salt.
		/// </summary>
		private void DeriveKeys(byte[] abSalt, out byte[] abKey, out byte[] abMacKey)
		{
			// Encryption and decryption both draw the cipher key first and the MAC key second from
			// one derivation. The order, the iteration count and the salt size must stay the same,
			// or existing ciphers no longer decrypt.
			using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(sPassword, abSalt, 1000))
			{
				abKey = rfc.GetBytes((int)eKeySize / 8);
				abMacKey = rfc.GetBytes(cbMac);
			}
		}

		/// <summary>
		/// Encrypt a string and return the cipher as a base64 string.
		/// </summary>
		/// <param name="sClear">the string to be encrypted</param>
		/// <returns>base64 cipher text</returns>
		public string EncipherString(string sClear)
		{
			// A fresh random salt on every call, so the same text and password give a different
			// cipher each time.
			byte[] abSalt = new byte[cbSalt];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(abSalt);
			}
			byte[] abKey, abMacKey;
			DeriveKeys(abSalt, out abKey, out abMacKey);

			using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
			{
				aes.GenerateIV();
				byte[] abPlain = Encoding.UTF8.GetBytes(sClear);
				byte[] abCipher;
				// With the default PKCS7 padding, the output is always whole 16-byte blocks and
				// empty text still gives one block. Example: 5 bytes of text give 16 bytes of
				// cipher, 8+16+16+32 = 72 bytes in all, and 96 base64 characters.
				using (ICryptoTransform xform = aes.CreateEncryptor(abKey, aes.IV))
				{
					abCipher = xform.TransformFinalBlock(abPlain, 0, abPlain.Length);
				}
				MemoryStream mstrm = new MemoryStream();
				mstrm.Write(abSalt, 0, cbSalt);
				mstrm.Write(aes.IV, 0, cbIV);
				mstrm.Write(abCipher, 0, abCipher.Length);
				using (HMACSHA256 hmac = new HMACSHA256(abMacKey))
				{
					// The MAC covers salt, IV and cipher, so a change to any of them is detected.
					byte[] abMac = hmac.ComputeHash(mstrm.ToArray());
					mstrm.Write(abMac, 0, cbMac);
				}
				return Convert.ToBase64String(mstrm.ToArray());
			}
		}

		/// <summary>
		/// Decrypt a base64 cipher made by EncipherString.
		/// </summary>
		/// <param name="sCipher">base64 cipher text</param>
		/// <returns>the clear string</returns>
		/// <exception cref="AesException">wrong password or corrupt cipher text</exception>
		public string DecipherString(string sCipher)
		{
			byte[] abAll;
			try
			{
				abAll = Convert.FromBase64String(sCipher);
			}
			catch (FormatException ex)
			{
				throw new AesException("AES: cipher text is not base64: " + ex.Message);
			}
			// The length is checked before the costly key derivation; the cipher part must be a
			// positive multiple of 16.
			int cbCipher = abAll.Length - cbSalt - cbIV - cbMac;
			if (cbCipher <= 0 || cbCipher % 16 != 0)
			{
				throw new AesException("AES: cipher text has the wrong length");
			}

			byte[] abSalt = new byte[cbSalt];
			Array.Copy(abAll, 0, abSalt, 0, cbSalt);
			byte[] abKey, abMacKey;
			DeriveKeys(abSalt, out abKey, out abMacKey);

			// The MAC is checked before decrypting, so a wrong password fails here with
			// AesException rather than as a padding error.
			using (HMACSHA256 hmac = new HMACSHA256(abMacKey))
			{
				byte[] abMac = hmac.ComputeHash(abAll, 0, abAll.Length - cbMac);
				for (int i = 0; i < cbMac; i++)
				{
					if (abMac[i] != abAll[abAll.Length - cbMac + i])
					{
						throw new AesException("AES: wrong password or corrupt cipher text");
					}
				}
			}

			byte[] abIV = new byte[cbIV];
			Array.Copy(abAll, cbSalt, abIV, 0, cbIV);
			using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
			using (ICryptoTransform xform = aes.CreateDecryptor(abKey, abIV))
			{
				try
				{
					// The cipher starts after the salt and IV and stops just before the MAC.
					byte[] abPlain = xform.TransformFinalBlock(abAll, cbSalt + cbIV, cbCipher);
					return Encoding.UTF8.GetString(abPlain);
				}
				catch (CryptographicException ex)
				{
					throw new AesException("AES: decryption failed: " + ex.Message);
				}
			}
		}
	}
}
