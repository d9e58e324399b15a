using System;
using System.Text;
using System.Security.Cryptography;

namespace ZenraTra.Encryption
{
	/// <summary>
	/// Utilities for producing and checking an MD5 hash
	/// 
	/// Usage Example
	///		string hash                = MD5Hash.Get({any string});
	///		bool   bMatchHash          = MD5Hash.Verify({any string}, {any hash}));
	///				(even where the user represents the hash in a different case).
	/// </summary>
	public static class MD5Hash
	{
		/// <summary>
		/// The input is hashed as UTF-8 bytes, and a null input throws from GetBytes.
		/// </summary>
		public static string Get(MD5 md5Hash, string input)
		{

			StringBuilder sb = new StringBuilder();

			// Convert the input string to a byte array and compute the hash. 
			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string. 
			for (int i = 0; i < data.Length; i++)
			{
				// "x2" gives two lowercase hex digits per byte and keeps leading zeros (0x0a
				// becomes "0a"), so the 16-byte MD5 always yields 32 characters.
				sb.Append(data[i].ToString("x2"));
			}

			// Return the hexadecimal string. 
			return sb.ToString();
		}
		// Verify a hash against a string.
		// Example 
		//		if (MD5Hash.Verify(myMD5, input, hash))
		public static bool Verify(MD5 md5Hash, string input, string hash)
		{
			string hashOfInput = null;
			// Hash the input. 
			hashOfInput = Get(md5Hash, input);

			// Create a StringComparer an compare the hashes.
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;

			// Case-insensitive ordinal comparison lets an upper-case stored hash match, and a null
			// hash returns false.
			return (0 == comparer.Compare(hashOfInput, hash));
		}
		/// <summary>
		/// - Uses the MD5 crypto provided class with a extraordinarily complex use case
		/// to provide, essentially, a function that replicates a simple php database 
		/// check:
		///	  $Password = md5($MyPassword);
		///	   where (username="MyUserName" AND Password=$Password)
		/// where we just past in the raw passwords
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public static string Get(string input)
		{
			// Each call creates and disposes its own MD5; pass one to the other overload to reuse
			// it.
			string sret = null;
			// Create a new instance of the MD5 object. 
			using (MD5 md5Hash = MD5.Create())
			{
				sret = Get(md5Hash, input);
			}
			return sret;
		}
		/// <summary>
		/// Simplified hash check, uses a hash from a DB etc
		/// </summary>
		public static bool Verify(string input, string hash)
		{
			bool bret = false;

			using (MD5 md5Hash = MD5.Create())
			{
				bret = Verify(md5Hash, input, hash);
			}
			return bret;
		}
	}
}
