using System;
using System.Security;
using System.Security.Cryptography;

namespace ZenraTra.Encryption
{
	/// <summary>
	/// Overall Encryptor exception.
	/// </summary>
	public class EncryptorException : Exception
	{
		/// <summary>
		/// Constructor for holding a msg string.
		/// </summary>
		/// <param name="smsg">msg string</param>
		public EncryptorException(string smsg) : base(smsg)
		{
		}
		
		/// <summary>
		/// Constructor for holding a msg string and an inner Exception.
		/// </summary>
		/// <param name="smsg">msg string</param>
		/// <param name="exInner">inner exception</param>
		public EncryptorException(string smsg, Exception exInner) : base(smsg, exInner)
		{
		}
	}
  
	/// <summary>
  /// Encryptor is the top-level client interface for all CYDAREL encryption.
	/// </summary>
	/// <remarks>
	/// The typical use case is to construct a new encryptor and then use repeated calls
	/// to Encrypt() and Decrypt().
	/// </remarks>
	public class Encryptor
	{
		#region EType
		/// <summary>
		/// EType is a little enum that determines which encryption method
		/// should be used.
		/// </summary>
		public enum EType
		{
			/// <summary>
			/// Automatic means try to decrypt using each of the methods.
			/// </summary>
			Automatic = 0,		// means do what's needed 
			/// <summary> Compressed Rijndael encryption. </summary>
			RijndaelCompressed, 
			/// <summary> Uncompressed Rijndael encryption. </summary>
			Rijndael,
			/// <summary> Use the RSA AES based encryption. </summary>
			AES,
			/// <summary> No encryption, plain text. </summary>
			None
		}

		/// <summary>
		/// StringFromType.
		/// </summary>
		/// <param name="eType">the Etype to translate to a string</param>
		/// <returns>the string corresponding the the EType</returns>
		public static string StringFromType(EType eType)
		{
			return eType.ToString();
		}

		/// <summary>
		/// TypeFromString.
		/// </summary>
		/// <param name="sType">the string which is the text of the Etype to translate</param>
		/// <returns>the EType that corresponds to the given text string</returns>
		public static EType TypeFromString(string sType)
		{
			// Matching ignores case; an unknown or null string gives Automatic.
			EType[] arrType = {EType.Automatic, EType.RijndaelCompressed, EType.Rijndael, EType.AES, EType.None};
			EType eType = EType.Automatic;

			foreach (EType etTest in arrType)
			{
				string sTest = etTest.ToString();
				if (String.Compare(sType, sTest, true) == 0)
				{
					eType = etTest;
					break;
				}
			}

			return eType;
		}
		#endregion EType

		/// <summary>
		/// Type of the encryptor (important if Automatic).
		/// </summary>
		protected EType eType;
		/// <summary>
		/// Password that is both used to decrypt and encrypt.
		/// </summary>
		protected string sPassword;

		/// <summary>
		/// Constructor that takes a type and a password (which is a must).
		/// </summary>
		/// <param name="eType">the type of compilation to be used</param>
		/// <param name="sPassword">the password (required)</param>
		public Encryptor(EType eType, string sPassword)
		{
			// Passwords shorter than 4 characters are rejected here, but the Password setter does
			// not check them.
			if (sPassword == null || sPassword.Length < 4)
			{
				throw new EncryptorException("password required for Encryptor ctor");
			}

			this.eType = eType;
      this.sPassword = sPassword;
		}

		/// <summary>
		/// Encryption type (normally 'Automatic').
		/// </summary>
		public EType Type
		{
			get { return eType; }
		}

		/// <summary>
		/// Encryption password.
		/// </summary>
		public string Password
		{
			set { sPassword = value; }
			get { return sPassword; }
		}

		/// <summary>
	  /// Pass the string 'clear' through the encryption algorithm.
	  /// </summary>
	  /// <param name="sClear">the string to be encrypted</param>
	  /// <returns>an encrypted version of the string</returns>
		public string Encrypt(string sClear)
		{
	    string sCipher = null;
      switch (Type)
      {
				// Automatic encrypts as RijndaelCompressed, the first type DecryptAutomatic tries.
				case EType.Automatic:
				case EType.RijndaelCompressed:
          sCipher = RijndaelStream.Encrypt(sClear, sPassword, true);
          break;
				case EType.Rijndael:
          sCipher = RijndaelStream.Encrypt(sClear, sPassword, false);
          break;
        case EType.AES:
          // AES always uses a 256-bit key, here and in both Decrypt paths.
          Aes aes = new Aes(Aes.KeySize.Bits256, sPassword);
          sCipher = aes.EncipherString(sClear);
          break;
        case EType.None:
          sCipher = sClear;
          break;
      }

			return sCipher;
		}

		/// <summary>
	  /// Pass the string 'cipher' through the decryption algorithm.
	  /// </summary>
	  /// <param name="sCipher">the string be encrypted</param>
	  /// <returns>decrypted version of the string ('cipher') or null if the decryption didn't work</returns>
		public string Decrypt(string sCipher)
		{
			return Decrypt(sCipher, null);
		}

		/// <summary>
	  /// Pass the string 'cipher' through the decryption algorithm.
	  /// </summary>
	  /// <param name="sCipher">the string be encrypted</param>
		/// <param name="sHint">when decrypting we can validate against the known passord prefix.</param>
	  /// <returns>decrypted version of the string ('cipher') or null if the decryption didn't work</returns>
		public string Decrypt(string sCipher, string sHint)
		{
			string sClear = null;
			switch (Type)
			{
				case EType.Automatic:
					// After a successful automatic decryption, eType becomes the detected type, so
					// later Encrypt and Decrypt calls use it. If every type fails, it stays
					// Automatic and the result is null.
					sClear = DecryptAutomatic(sCipher, sHint, out eType);
					break;
				// Explicit types let their exceptions reach the caller; only Automatic turns
				// failure into null.
				case EType.Rijndael:
					sClear = RijndaelStream.Decrypt(sCipher, sPassword, false);
					break;
				case EType.RijndaelCompressed:
					sClear = RijndaelStream.Decrypt(sCipher, sPassword, true);
					break;
        case EType.AES:
          Aes aes = new Aes(Aes.KeySize.Bits256, sPassword);
          sClear = aes.DecipherString(sCipher);
          break;
        case EType.None:
          sClear = sCipher;
          break;
      }
			return sClear;
		}

		/// <summary>
    /// Decrypt the given cipher trying out all the forms. 
    /// </summary>
    /// <param name="sCipher">input cipher</param>
    /// <param name="sHint">hint string that should be at the front of the clear string (may be null)</param>
    /// <param name="etOut">the actual type of encryption detected (used by Automatic)</param>
    /// <returns>decrypted output (or null if it didn't work).</returns>
		private string DecryptAutomatic(string sCipher, string sHint, out EType etOut)
    {
      etOut = EType.Automatic;

			// The order matters: the first type that gives non-empty text matching the hint wins.
			// Compressed is tried before plain Rijndael.
			EType[] arrTypes = {EType.RijndaelCompressed, EType.Rijndael, EType.AES};
      string sClear = null;

			foreach (EType et in arrTypes)
      {
        try
        {
					sClear = Decrypt(sCipher, sHint, sPassword, et);
          if (sClear != null)
          {
            // An empty result counts as failure, so empty clear text cannot be recovered in
            // Automatic mode.
            if (sClear.Length == 0)
            {
              sClear = null;
            }
						else if (sHint != null && string.Compare(sHint, 0, sClear, 0, sHint.Length, true) != 0)
						{
							sClear = null;
						}
					}
        }
        catch
        {
          // Any exception just moves on to the next type.
          sClear = null;
        }
        if (sClear != null)
        {
          etOut = et;
          break;
        }
      }
		  return sClear;
    }

		/// <summary>
	  /// Decrypt the given cipher with one specific encryption method.
	  /// </summary>
	  /// <param name="sCipher">input cipher</param>
	  /// <param name="sHint">hint string like "password=" that should be at the front of the clear string</param>
	  /// <param name="sPassword">password used to decrypt</param>
	  /// <param name="eType">the encryption method to use</param>
	  /// <returns>decrypted output</returns>
    static private string Decrypt(string sCipher, string sHint, string sPassword, EType eType)
    {
      string sClear = null;
      switch (eType)
      {
				case EType.Rijndael:
					sClear = RijndaelStream.Decrypt(sCipher, sPassword, false);
          break;
				case EType.RijndaelCompressed:
					sClear = RijndaelStream.Decrypt(sCipher, sPassword, true);
          break;
        case EType.AES:
          Aes aes = new Aes(Aes.KeySize.Bits256, sPassword);
          sClear = aes.DecipherString(sCipher);
          break;
				// Only concrete types are valid here; DecryptAutomatic never passes Automatic or
				// None.
				case EType.Automatic:
        case EType.None:
        default:
          throw new ApplicationException("Encryptor: unknown decryption method");
      }

      return sClear;
    }
	}
}
