using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace ZenraTra.Encryption
{
	/// <summary>
	/// The class is based on 'RijndaelStream' but has added support for compression and
	/// can run in encryption mode or decryption mode.
	/// WARNING - writing to this, or running with auto-change misreads can result in data corruption
	///           See  'DecryptOnce' and 'EncryptOnce' if reading/writing to memory streams
	/// </summary>
	public class RijndaelStream : Stream
	{
		/// <summary>
		/// Create a (symetric) Rijndael Cipher with some standard settings.
		/// </summary>
		/// <returns></returns>
		static RijndaelManaged GetBaseCipher()
		{
			RijndaelManaged rijndaelCipher = new  System.Security.Cryptography.RijndaelManaged();
			// PKCS7 padding makes every cipher a whole number of blocks and gives one block for
			// empty input. Encryption and decryption must share these settings.
			rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

			return rijndaelCipher;
		}
		/// <summary>
		/// Create a rijndael-encrypting (bEncrypt = true) or decrypting stream with the
		/// option of on-the-fly decompression or compression.
		/// NOTE: when encrypting, the whole source is read, (compressed and) encrypted
		/// into memory by the constructor and can then be read from this stream.
		/// Call 'Close()' to recover resources.
		/// </summary>
		/// <param name="stream">source stream to read</param>
		/// <param name="sPassword">password for encryption</param>
		/// <param name="bCompress">if true then compress or decompress</param>
		/// <param name="bEncrypt">if true then encrypting, otherwise decrypting</param>
		public RijndaelStream(Stream stream, bool bEncrypt, string sPassword, bool bCompress)
		{
			rijndaelCipher = GetBaseCipher(); 

			strmSource     = stream;
			this.bEncrypt  = bEncrypt;
			this.bCompress = bCompress;
			this.sPassword = sPassword;
			
			// Both prepare methods below use this transform, so it is built first.
			cxform  = GetTransform(rijndaelCipher, sPassword, bEncrypt);

			if (bEncrypt)
			{
				PrepareEncryptionStream();
			}
			else
			{
				PrepareDecryptionStream();
			}
		}
		
		void PrepareDecryptionStream()
		{
			// Decryption is lazy: bytes are decrypted as they are read, and when compressed they
			// are inflated on top, with strmBase as the outermost stream.
			strmBase = cryptoStream = new CryptoStream(strmSource, cxform, CryptoStreamMode.Read);
			if (bCompress)
			{
				zsin     = new InflaterInputStream(cryptoStream);
				strmBase = zsin;
			}
		}
		void PrepareEncryptionStream()
		{
			// Encryption runs completely in the constructor: the source is read to its end and the
			// result is kept in this memory stream.
			strmBase  = mstrm = new MemoryStream();

			Stream strmUncryptWriteable = strmSource;
			MemoryStream mstrmZipped = null;
			if (bCompress)
			{
				mstrmZipped = new MemoryStream();
				// The whole source is compressed first; Finish writes the deflate trailer without
				// closing mstrmZipped, and the seek rewinds it so the next pour reads from its
				// start.
				zsout = new DeflaterOutputStream(mstrmZipped);
				ZTempStream.PourStream(strmSource, zsout, false);
				zsout.Finish();
				mstrmZipped.Seek(0, SeekOrigin.Begin);
				strmUncryptWriteable = mstrmZipped;
				
			}
			cryptoStream  = new CryptoStream(mstrm, cxform, CryptoStreamMode.Write);

			ZTempStream.PourStream(strmUncryptWriteable, cryptoStream, false);
			// Without this, the last partial block and the padding would never reach the memory
			// stream.
			cryptoStream.FlushFinalBlock();			// writes any partial block to memory

			if (mstrmZipped != null)
			{
				mstrmZipped.Dispose();
				mstrmZipped = null;
			}

			// Rewound so reads begin at the first cipher byte.
			mstrm.Seek(0, SeekOrigin.Begin);
		}
		/// <summary>
		/// Dispose of any resources 
		/// </summary>
		/// <param name="disposing"></param>
		protected override void  Dispose(bool disposing)
		{
			// A null transform marks an instance that is already disposed, so a second call does
			// nothing.
			if (cxform == null)
			{
				// already been called
				return;
			}
			
			cxform.Dispose();
			cxform = null;
			// The source stream is only dropped, not disposed; it stays owned by the caller.
			strmSource = strmBase = null;

			if (rijndaelCipher != null)
			{
				rijndaelCipher.Clear();
			}

			if (cryptoStream != null)
			{
				cryptoStream.Dispose();
			}

			if (mstrm != null)
			{
				mstrm.Dispose();
			}

			if (zsin != null)
			{
				zsin.Dispose();
			}
			
			if (zsout != null)
			{
				zsout.Dispose();
			}

			base.Dispose(disposing);
		}
		public override bool CanRead
		{
			get
			{
				// Capabilities, Length and Position all come from strmBase: a seekable memory
				// stream when encrypting, a forward-only crypto or inflater stream when
				// decrypting.
				return strmBase.CanRead;
			}
		}
		public override bool CanSeek
		{
			get
			{
				return strmBase.CanSeek;
			}
		}
		public override bool CanWrite
		{
			get
			{
				return strmBase.CanWrite;
			}
		}
		public override void Flush()
		{
			strmBase.Flush();
		}
		
		public override long Length
		{
			get
			{
				return strmBase.Length;
			}
		}
		public override long Position
		{
			get
			{
				return strmBase.Position;
			}
			set
			{
				strmBase.Position = value;
			}
		}
		public override int ReadByte()
		{
			return strmBase.ReadByte();
		}
		public override void WriteByte(byte value)
		{
			strmBase.WriteByte(value);
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			return strmBase.Read(buffer, offset, count);
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			return strmBase.Seek(offset, origin);
		}
		public override void SetLength(long value)
		{
			strmBase.SetLength(value);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			// WARNING: Writing is somewhat allowed, but would only ever make sense to
			// update the memory stream if the rest of the class is fixed for decrypting
			strmBase.Write(buffer, offset, count);
		}

		private
			RijndaelManaged rijndaelCipher; // Rijndael settings
		private ICryptoTransform cxform;	// encrypt or decrypt
		private bool	bCompress;			// compress or decompress
		private string	sPassword;
		private bool	bEncrypt;			// encrypt or decrypt

		// 'strmBase' is what we are using as the basestream for
		// read/write/position/length
		//
		CryptoStream				cryptoStream;
		MemoryStream				mstrm;
		
		InflaterInputStream			zsin;
		DeflaterOutputStream		zsout;
		Stream						strmSource;	// the "source" stream, but NOT the 'strmBase'
		Stream						strmBase;	// either cryptoStream, zsin or mstrm


		/// <summary>
		/// Encrypt (and optionally compress) a string in memory and return
		/// the result as a base64 string.
		/// </summary>
		/// <param name="plaintext"></param>
		/// <returns></returns>
		static protected string EncryptOnce(string plaintext, string password, bool bCompress)
		{
			// UTF-16 gives 2 bytes per character, so "abc" becomes 6 bytes; DecryptOnce must
			// decode with the same encoding.
			byte[] plainBytes = Encoding.Unicode.GetBytes(plaintext);

			byte[] abOutput = EncryptOnce(plainBytes, password, bCompress);

			return Convert.ToBase64String(abOutput);
		}
		


		static protected string DecryptOnce(string ciphertext, string password, bool bCompress)
		{
			// Bad base64 throws FormatException here, which Decrypt wraps in a RijndaelException.
			byte[] abInput = Convert.FromBase64String(ciphertext);
			byte[] abOutput = DecryptOnce(abInput, password, bCompress);

			// NOTE: Some other schemes use 8 bit encoded character strings (UTF-8)
			return Encoding.Unicode.GetString(abOutput, 0, abOutput.Length);
		}

		/// <summary>
		/// Compute a salt (or key) to be used to seed the symmetric rijndael crypto stream.
		/// </summary>
		/// <param name="sPassword">the password as entered by the user</param>
		/// <returns>numeric encoded salt</returns>
		static byte[] GetSalt(string sPassword)
		{
		    byte[] saltValueBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // salt seed placeholder

			// Accumulate each character numeric encoding to form the salt
			int saltValueBytesIndex = 0;
			byte bpasswordChar;

			// Only the low byte of each of the first 8 characters goes into the salt. Changing
			// this changes the key of every stored cipher.
			foreach(char passwordChar in sPassword)
			{
				bpasswordChar = (byte)(passwordChar & 0xff);
				saltValueBytes[saltValueBytesIndex++] += bpasswordChar;
				
				if (saltValueBytesIndex >= saltValueBytes.Length)
				{
					break;
				}
			}
			return saltValueBytes;
		}
		/// <summary>
		/// Create a transform using a salt based on the password.
		/// </summary>
		/// <param name="rm">Previously computed rijndel cipher</param>
		/// <param name="sPassword">password</param>
		/// <param name="bEncrypt">true if we are encrypting, false if decrypting</param>
		/// <returns>symetric encrypting/decrypting key</returns>
		static protected ICryptoTransform GetTransform(RijndaelManaged rm, 
														string sPassword, 
														bool bEncrypt)
		{
			byte[] saltValueBytes = GetSalt(sPassword);
			// Key and IV both come from the password alone, so the same password always gives the
			// same transform and the same cipher for the same text. That is why DecryptOnce needs
			// nothing but the password.
			Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(
				sPassword, saltValueBytes);
			
			// 256-bit key
			byte[] key = rfc.GetBytes(32);

			// Initialization vector
			byte[] iv = rfc.GetBytes(128/8);
			
			ICryptoTransform cxform = bEncrypt
				? rm.CreateEncryptor(key, iv)
				: rm.CreateDecryptor(key, iv)
				; 

			return cxform;
		}

		/// <summary>
		/// Process (en/de)cryption and (de/c)compression in a file stream
		/// </summary>
		/// <param name="sfnSource">file to read</param>
		/// <param name="sfnTarget">file to write</param>
		/// <param name="sPassword">encryption password</param>
		/// <param name="bCompress">flag to compress or decompress</param>
		/// <param name="bEncrypt">flag to encrypt or decrypt</param>
		public static void ProcessFiles(string sfnSource, string sfnTarget, string sPassword, 
										bool bCompress, bool bEncrypt)
		{
			using FileStream fsSource = new FileStream(sfnSource, FileMode.Open, FileAccess.Read);
			using FileStream fsTarget = new FileStream(sfnTarget, FileMode.Create);

			using (Stream strmRijndael = new RijndaelStream(fsSource, bEncrypt, sPassword, bCompress))
			{
				while (strmRijndael.CanRead)
				{
					int i32 = strmRijndael.ReadByte();
					// ReadByte returns -1 at the end of the stream, which ends the copy.
					if (i32 < 0 || i32 > 0xff)
					{
						break;
					}
					fsTarget.WriteByte((byte)i32);
				}
			}
			fsTarget.Flush();
			fsTarget.Close();
			fsSource.Close();
		}

		#region In Memory utilities
		/// <summary>
		/// Forgets the stream stack and does everything in memory
		/// Rijndael Decrypt the data directly from a byte array and produce another
		/// byte array on the output
		/// </summary>
		public static byte[] DecryptOnce(byte[] abCypher, string password, bool bCompress)
		{
			// Exceptions may occur for length problems or corrupt data.

			byte[] outputBytes = null;

			try
			{
				RijndaelManaged rm = GetBaseCipher();	// Safely create a crypto engine
				ICryptoTransform transform = GetTransform(rm, password, false);

				MemoryStream	mstrmCypher = new MemoryStream(abCypher);
				CryptoStream	cryptoStreamCypher = new CryptoStream(mstrmCypher, transform, CryptoStreamMode.Read);


				// Decryption never yields more bytes than the cipher holds, so the cipher's length
				// is enough for the buffer.
				byte[] outputBuffer = new byte[abCypher.Length];
				int nLength = cryptoStreamCypher.Read(outputBuffer, 0, outputBuffer.Length);


				rm.Clear();			// Rijndael cleanup

				mstrmCypher.Close();
				mstrmCypher.Dispose();
				cryptoStreamCypher.Close();
				cryptoStreamCypher.Dispose();



				// Now we optionally decompress the data
				if (bCompress)
				{
					MemoryStream	mstrmPlain		= new MemoryStream();
					mstrmPlain.Write(outputBuffer, 0, outputBuffer.Length);
					mstrmPlain.Seek(0, SeekOrigin.Begin);
					
					InflaterInputStream	zsin			= new InflaterInputStream(mstrmPlain);
					MemoryStream mstrmUncompressed		= new MemoryStream();
					
					ZTempStream.PourStream(zsin, mstrmUncompressed, true);

					outputBuffer = mstrmUncompressed.ToArray();

					nLength      = outputBuffer.Length;
				}


				// A copy is not necessary if nLength == outputBuffer.Length
				if (nLength == outputBuffer.Length)
				{
					outputBytes = outputBuffer;
				}
				else
				{
					outputBytes = new byte[nLength];
					for (int i32 = 0; i32 != nLength; ++i32)
					{
						outputBytes[i32] = outputBuffer[i32];
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, including the padding error a wrong password causes, becomes a
				// RijndaelException.
				throw new RijndaelException("[" + ex + " : " + ex.Message + "]  Data corrupt");
			}
			return outputBytes;
		}
		/// <summary>
		/// Encryption is not reflective of decryption. The cryptostream cannot compress
		/// data because the databytes returned are variable width
		/// so we have to use a three step process (unfortunatley)
		/// </summary>
		/// <param name="abPlain"></param>
		/// <param name="password"></param>
		/// <param name="bCompress"></param>
		/// <returns></returns>
		public static byte[] EncryptOnce(byte[] abPlain, string password, bool bCompress)
		{
			// Exceptions may occur for length problems.
			RijndaelManaged rm = GetBaseCipher();
			ICryptoTransform transform = GetTransform(rm, password, true);
			MemoryStream  mstrmCypher  = new MemoryStream();	// WRITE_ONLY
			CryptoStream  cryptoStreamCypher = new CryptoStream(mstrmCypher, transform, CryptoStreamMode.Write);

			if (bCompress)
			{
				MemoryStream	mstrmZipped		= new MemoryStream();
				// Compression is finished in memory before encryption, because the compressed
				// bytes are only complete after Finish writes the trailer.
				DeflaterOutputStream	zsout	= new DeflaterOutputStream(mstrmZipped);
				zsout.Write(abPlain, 0, abPlain.Length);
				zsout.Finish();
				byte[] abOutCompressed = mstrmZipped.ToArray();
				cryptoStreamCypher.Write(abOutCompressed, 0, abOutCompressed.Length);
				zsout.Close();
				zsout.Dispose();

				mstrmZipped.Close();
				mstrmZipped.Dispose();
			}
			else
			{
				cryptoStreamCypher.Write(abPlain, 0, abPlain.Length);
			}

			// Need to perform the 'flush' operation on the crypto stream any time
			// after the total output stream has been written to
			// This will make the output stream contain the correct internal data - 
			// not the internal data before the crypto transform is finished
			cryptoStreamCypher.FlushFinalBlock();

			byte[] outputBytes = mstrmCypher.ToArray();

			mstrmCypher.Close();
			mstrmCypher.Dispose();

			cryptoStreamCypher.Close();
			cryptoStreamCypher.Dispose();

			transform.Dispose();
			rm.Clear();

			return outputBytes;
		}


		/// <summary>
		/// Encrypt a password protected string to produce a
		/// Rijndael symetric encoded base64 string in
		/// the destination
		/// </summary>
		/// <param name="sPlaintext">original words</param>
		/// <param name="sPassword">password</param>
		/// <param name="bCompress">compress (and therefore unpress)</param>
		/// <returns>encoded string</returns>
		public static string Encrypt(string sPlaintext, string sPassword, bool bCompress)
		{
			string sResult = null;

			try {
				// Failures are wrapped with the original exception kept as the inner exception.
				sResult = EncryptOnce(sPlaintext, sPassword, bCompress);
			}
			catch (Exception ee)
			{
				throw new RijndaelException("AES/Rijndael Encryption failed", ee);
			}
			return sResult;
		}
		/// <summary>
		/// Decrypt a password protected Rijndael symetric encoded
		/// base64 string to produce the original string
		/// </summary>
		/// <param name="sCiphertext">original encoded string</param>
		/// <param name="sPassword">password</param>
		/// <param name="bCompress">compress (and therefore unpress)</param>
		/// <returns>decoded string</returns>
		public static string Decrypt(string sCiphertext, string sPassword, bool bCompress)
		{
			string sResult = null;
			try {
				// Failures from DecryptOnce, whether already a RijndaelException or a base64
				// error, are wrapped once more here.
				sResult = DecryptOnce(sCiphertext, sPassword, bCompress);
			}
			catch (Exception ee)
			{
				throw new RijndaelException("AES/Rijndael Decryption failed", ee);
			}
			return sResult;
		}

		#endregion // In Memory utilities
	}
}
