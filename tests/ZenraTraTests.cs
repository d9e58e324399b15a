/*
 * Unit tests for the ZenraTra.Encryption helpers. They encrypt and decrypt with Encryptor, Aes and
 * RijndaelStream, checking round trips, type detection and the exceptions raised for wrong
 * passwords or damaged data. They also run ZipEncrypter over real files and compare MD5Hash and
 * ShaHash output with fixed digests. Each test gets a temporary folder, created in the constructor
 * and deleted in Dispose, so no file carries over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZenraTra.Encryption;

namespace SiteVerify.Tests
{
	/// <summary>
	/// ZenraTra: Encryptor, Aes, RijndaelStream, ZipEncrypter, MD5Hash and ShaHash.
	/// </summary>
	public class ZenraTraTests : IDisposable
	{
		private readonly string sDir = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Starts with "password=" for the hint checks below and holds non-ASCII characters, so the
		/// round trip also covers text encoding.
		/// </summary>
		private const string sClear = "password=secret; some clear text \u00e9\u4e2d";

		public ZenraTraTests()
		{
			Directory.CreateDirectory(sDir);
		}

		public void Dispose()
		{
			Directory.Delete(sDir, true);
		}

		private string WriteFile(string sName, byte[] ab)
		{
			string sPath = Path.Combine(sDir, sName);
			File.WriteAllBytes(sPath, ab);
			return sPath;
		}

		[Theory]
		[InlineData(Encryptor.EType.RijndaelCompressed)]
		[InlineData(Encryptor.EType.Rijndael)]
		[InlineData(Encryptor.EType.AES)]
		[InlineData(Encryptor.EType.None)]
		public void EncryptorRoundTripsAndAutomaticDetectsTheType(Encryptor.EType eType)
		{
			string sCipher = new Encryptor(eType, "pass1234").Encrypt(sClear);
			// A fresh instance with the same type and password decrypts.
			Assert.Equal(sClear, new Encryptor(eType, "pass1234").Decrypt(sCipher));
			if (eType == Encryptor.EType.None)
			{
				// None passes the text through unchanged.
				Assert.Equal(sClear, sCipher);
				return;
			}
			Assert.NotEqual(sClear, sCipher);

			Encryptor encAuto = new Encryptor(Encryptor.EType.Automatic, "pass1234");
			// Automatic finds the type from the cipher text and sets Type to it. The hint matches
			// the start of the clear text regardless of case.
			Assert.Equal(sClear, encAuto.Decrypt(sCipher, "PASSWORD="));
			Assert.Equal(eType, encAuto.Type);

			Encryptor encHint = new Encryptor(Encryptor.EType.Automatic, "pass1234");
			// A hint that does not match yields null and leaves Type at Automatic.
			Assert.Null(encHint.Decrypt(sCipher, "user="));
			Assert.Equal(Encryptor.EType.Automatic, encHint.Type);
		}

		[Fact]
		public void EncryptorRulesAndTypeNames()
		{
			// Three characters are refused for AES while eight are accepted; a null password is
			// refused too.
			Assert.Throws<EncryptorException>(() => new Encryptor(Encryptor.EType.AES, "abc"));
			Assert.Throws<EncryptorException>(() => new Encryptor(Encryptor.EType.AES, null));
			foreach (Encryptor.EType et in Enum.GetValues(typeof(Encryptor.EType)))
			{
				// Each type name round-trips through TypeFromString even in upper case.
				Assert.Equal(et, Encryptor.TypeFromString(Encryptor.StringFromType(et).ToUpper()));
			}
			Assert.Equal(Encryptor.EType.Automatic, Encryptor.TypeFromString("Blowfish"));
			// a cipher of the other password is not decrypted
			string sCipher = new Encryptor(Encryptor.EType.Automatic, "pass1234").Encrypt(sClear);
			// Automatic returns null rather than throwing when the password does not fit.
			Assert.Null(new Encryptor(Encryptor.EType.Automatic, "other99").Decrypt(sCipher));
		}

		[Fact]
		public void AesRefusesWrongPasswordAndCorruptText()
		{
			Aes aes = new Aes(Aes.KeySize.Bits128, "pass1234");
			string sCipher = aes.EncipherString(sClear);
			Assert.NotEqual(sCipher, aes.EncipherString(sClear)); // salted
			Assert.Equal(sClear, aes.DecipherString(sCipher));
			Assert.Throws<AesException>(() => new Aes(Aes.KeySize.Bits128, "wrong999").DecipherString(sCipher));
			// A 256-bit key cannot read 128-bit cipher text.
			Assert.Throws<AesException>(() => new Aes(Aes.KeySize.Bits256, "pass1234").DecipherString(sCipher));
			byte[] ab = Convert.FromBase64String(sCipher);
			// Flipping one bit of byte 30 must be detected; the cipher text is longer than 31
			// bytes.
			ab[30] ^= 1;
			Assert.Throws<AesException>(() => aes.DecipherString(Convert.ToBase64String(ab)));
			Assert.Throws<AesException>(() => aes.DecipherString("not base64!"));
			// Through Encryptor with a fixed AES type, a wrong password surfaces as AesException,
			// unlike Automatic, which returns null.
			Assert.Throws<AesException>(() => new Encryptor(Encryptor.EType.AES, "wrong999").Decrypt(sCipher));
		}

		[Fact]
		public void RijndaelStreamBytesStringsAndFiles()
		{
			// 18 × 200 = 3600 ASCII bytes of repeated text; compressed and encrypted, it must fit
			// in under 900 bytes.
			byte[] abPlain = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("compressible text ", 200)));
			byte[] abZipped = RijndaelStream.EncryptOnce(abPlain, "pass1234", true);
			byte[] abPlainCipher = RijndaelStream.EncryptOnce(abPlain, "pass1234", false);
			Assert.True(abZipped.Length < abPlain.Length / 4);
			// Without compression the output is no shorter than the input.
			Assert.True(abPlainCipher.Length >= abPlain.Length);
			Assert.Equal(abPlain, RijndaelStream.DecryptOnce(abZipped, "pass1234", true));
			Assert.Equal(abPlain, RijndaelStream.DecryptOnce(abPlainCipher, "pass1234", false));

			string sCipher = RijndaelStream.Encrypt(sClear, "pass1234", false);
			Assert.Equal(sClear, RijndaelStream.Decrypt(sCipher, "pass1234", false));
			Assert.Throws<RijndaelException>(() => RijndaelStream.Decrypt(sCipher, "wrong999", false));
			Assert.Throws<RijndaelException>(() => RijndaelStream.DecryptOnce(abZipped, "wrong999", true));

			string sSource = WriteFile("plain.txt", abPlain);
			string sEnc = Path.Combine(sDir, "plain.enc");
			string sBack = Path.Combine(sDir, "plain.back");
			// The last argument chooses the direction: true writes sEnc from the plain file, and
			// false restores it.
			RijndaelStream.ProcessFiles(sSource, sEnc, "pass1234", true, true);
			Assert.NotEqual(abPlain, File.ReadAllBytes(sEnc));
			RijndaelStream.ProcessFiles(sEnc, sBack, "pass1234", true, false);
			Assert.Equal(abPlain, File.ReadAllBytes(sBack));
		}

		[Theory]
		[InlineData(ZipEncrypter.EOptions.None, null)]
		[InlineData(ZipEncrypter.EOptions.Encrypted, ".zenc")]
		[InlineData(ZipEncrypter.EOptions.Zipped, ".zpenc")]
		[InlineData(ZipEncrypter.EOptions.ZippedEncrypted, ".zpzenc")]
		public void ZipEncrypterRoundTrip(ZipEncrypter.EOptions eopt, string sExtension)
		{
			byte[] abPlain = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat(sClear, 50)));
			string sSource = WriteFile("data.txt", abPlain);
			// A password is given only when the Encrypted flag is set; Zipped alone needs none.
			string sPassword = (eopt & ZipEncrypter.EOptions.Encrypted) != 0 ? "pass1234" : null;
			// None adds no extension, so it needs an explicit target; the other options write
			// beside the source with their own extension.
			string sTarget = eopt == ZipEncrypter.EOptions.None ? Path.Combine(sDir, "copy.txt") : null;

			ZipEncrypter.ZipEncryptFile(eopt, true, sSource, sTarget, sPassword);
			string sProcessed = sTarget ?? sSource + sExtension;
			Assert.True(File.Exists(sProcessed));
			// The extension alone yields the options again, for example ".zpzenc" gives
			// ZippedEncrypted.
			Assert.Equal(eopt, ZipEncrypter.ExtensionOptions(sProcessed));
			// Only None leaves the bytes unchanged.
			Assert.Equal(eopt == ZipEncrypter.EOptions.None, abPlain.SequenceEqual(File.ReadAllBytes(sProcessed)));

			// Deleted so the check below sees a file recreated by the reverse step, named by
			// dropping the extension.
			File.Delete(sSource);
			string sBack = eopt == ZipEncrypter.EOptions.None ? sSource : null;
			ZipEncrypter.UnzipUnencryptFile(eopt, true, sProcessed, sBack, sPassword);
			Assert.Equal(abPlain, File.ReadAllBytes(sSource));
		}

		[Fact]
		public void ZipEncrypterOptionsAndErrors()
		{
			// Adding encryption needs a password; calling without one removes it.
			Assert.Equal(ZipEncrypter.EOptions.ZippedEncrypted, ZipEncrypter.ToggleEncryption(ZipEncrypter.EOptions.Zipped, "pw"));
			Assert.Equal(ZipEncrypter.EOptions.Zipped, ZipEncrypter.ToggleEncryption(ZipEncrypter.EOptions.ZippedEncrypted));
			// The special extension is removed regardless of case.
			Assert.Equal(Path.Combine(sDir, "a.txt"), ZipEncrypter.RemoveSpecialExtension(Path.Combine(sDir, "a.txt.ZPZENC")));

			string sSource = WriteFile("in.txt", Encoding.UTF8.GetBytes(sClear));
			// A missing source, a target equal to the source, a plain file given to unzip, and an
			// empty path each throw.
			Assert.Throws<ApplicationException>(() => ZipEncrypter.ZipEncryptFile(ZipEncrypter.EOptions.Zipped, false, Path.Combine(sDir, "missing.txt")));
			Assert.Throws<ApplicationException>(() => ZipEncrypter.ZipEncryptFile(ZipEncrypter.EOptions.Zipped, false, sSource, sSource));
			Assert.Throws<ApplicationException>(() => ZipEncrypter.UnzipUnencryptFile(ZipEncrypter.EOptions.None, true, sSource));
			Assert.Throws<ArgumentNullException>(() => ZipEncrypter.UnzipUnencryptFile(ZipEncrypter.EOptions.None, true, ""));

			// an encrypted file without a password is refused
			ZipEncrypter.ZipEncryptFile(ZipEncrypter.EOptions.Encrypted, true, sSource, null, "pass1234");
			string sOut = Path.Combine(sDir, "out.txt");
			// Without a password the failure message names the missing password; a wrong password
			// fails in the decryption itself.
			Assert.Contains("missing password", Assert.Throws<ApplicationException>(() => ZipEncrypter.UnzipUnencryptFile(ZipEncrypter.EOptions.Encrypted, false, sSource + ".zenc", sOut)).Message);
			Assert.Throws<System.Security.Cryptography.CryptographicException>(() => ZipEncrypter.UnzipUnencryptFile(ZipEncrypter.EOptions.Encrypted, false, sSource + ".zenc", sOut, "wrong999"));
			// a failed run leaves no file open
			File.Open(sOut, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			File.Open(sSource + ".zenc", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			string sNotZipped = WriteFile("bad.zpenc", Encoding.ASCII.GetBytes("not deflated"));
			// Data that is not deflated fails; "bad", the output named without the extension, must
			// still be openable afterwards.
			Assert.ThrowsAny<Exception>(() => ZipEncrypter.UnzipUnencryptFile(ZipEncrypter.EOptions.Zipped, true, sNotZipped));
			File.Open(Path.Combine(sDir, "bad"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
		}

		[Fact]
		public void Md5HashGetAndVerify()
		{
			string sHash = MD5Hash.Get("hello");
			// The expected lower-case hex digest; Verify accepts it in upper case and rejects
			// other input.
			Assert.Equal("5d41402abc4b2a76b9719d911017c592", sHash);
			Assert.True(MD5Hash.Verify("hello", sHash.ToUpper()));
			Assert.False(MD5Hash.Verify("hello!", sHash));
		}

		[Fact]
		public void ShaHashOfAFile()
		{
			string sPath = WriteFile("abc.txt", Encoding.ASCII.GetBytes("abc"));
			// The same SHA-1 digest in three styles: upper-case hex, Base64, and Dig, where each
			// byte becomes three decimal digits, for example A9 gives 169 and 3E gives 062.
			Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", ShaHash.SHA1HashEncode(sPath, ShaHash.EncodeStyle.Hex));
			Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", ShaHash.SHA1HashEncode(sPath, ShaHash.EncodeStyle.Base64));
			Assert.Equal("169153062054071006129106186062037113120080194108156208216157", ShaHash.SHA1HashEncode(sPath, ShaHash.EncodeStyle.Dig));
		}
	}
}
