using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;


namespace ZenraTra.Encryption
{
	/// <summary>
	/// This is the (stand alone) version of the zipencrypted file handler
	/// </summary>
	public static class ZipEncrypter
	{
		/// <summary>
		/// various combinations of file copy options
		/// add new options with combinations of powers of two (flags)
		/// </summary>
		[Flags]
		public enum EOptions
		{ None = 0, Encrypted = 1, Zipped = 2, ZippedEncrypted = 3 
		};
		
		/// <summary>
		/// special extensions added to a file depending on the processing options
		/// </summary>
		public static readonly string EncryptedExtension = @".zenc";
		public static readonly string ZippedExtension    = @".zpenc";
		public static readonly string ZippedEncryptedExtension =  @".zpzenc";

		/// <summary>
		/// Get the special extension for a combination of options
		/// (null where no option is set)
		/// </summary>
		/// <param name="fopt"></param>
		/// <returns></returns>
		public static string SpecialExtension(EOptions fopt)
		{
			if (fopt == EOptions.None)
			{
				return null;
			}
			if (fopt == EOptions.Encrypted)
			{
				return EncryptedExtension;
			}
			if (fopt == EOptions.Zipped)
			{
				return ZippedExtension;
			}
			if (fopt == EOptions.ZippedEncrypted)
			{
				return ZippedEncryptedExtension;
			}
			// Any value outside the four defined combinations, such as (EOptions)4, ends here.
			throw new ApplicationException("SpecialExtension: unknown options combination");
		}
		
		/// <summary>
		/// Examine a path filename to determine if it inherently
		/// uses an extension that reveals how it has been processed
		/// </summary>
		/// <param name="sFileName">path filename to check</param>
		/// <returns></returns>
		public static EOptions ExtensionOptions(string sFileName)
		{
			// Lowering first makes the match case-insensitive. Only the last extension counts, so
			// "a.zenc.txt" gives None.
			string sExtension = Path.GetExtension(sFileName.ToLower());

			EOptions fopt = EOptions.None;
			if (sExtension == EncryptedExtension)
			{
				fopt = EOptions.Encrypted;
			}
			else if (sExtension == ZippedExtension)
			{
				fopt = EOptions.Zipped;
			}
			else if (sExtension == ZippedEncryptedExtension)
			{
				fopt = EOptions.ZippedEncrypted;
			}
			return fopt;
		}

		/// <summary>
		/// Use System.IO.Path to locate the file's extesion. 
		/// Return false if there is no special extension
		/// </summary>
		/// <param name="sFileName"></param>
		/// <returns></returns>
		public static bool HasSpecialExtension(string sFileName)
		{
			return EOptions.None != ExtensionOptions(sFileName);
		}

		/// <summary>
		/// Use System.IO.Path to locate the file's extesion. 
		/// Return false if there is no extension
		/// </summary>
		/// <param name="sFileName"></param>
		/// <returns></returns>
		public static bool IsEncrypted(string sFileName)
		{
			// This is a bit test, so a ".zpzenc" name counts as encrypted as well.
			return (EOptions.Encrypted == (EOptions.Encrypted & ExtensionOptions(sFileName)));
		}
		/// <summary>
		/// Use System.IO.Path to locate the file's extesion. 
		/// Return false if there is no extension
		/// </summary>
		/// <param name="sFileName"></param>
		/// <returns></returns>
		public static bool IsZipped(string sFileName)
		{
			// This is a bit test, so a ".zpzenc" name counts as zipped as well.
			return (EOptions.Zipped == (EOptions.Zipped & ExtensionOptions(sFileName)));
		}
		/// <summary>
		/// Use System.IO.Path to locate the file's extesion. 
		/// Return false if there is no extension
		/// </summary>
		/// <param name="sFileName"></param>
		/// <returns></returns>
		public static bool IsZippedEncrypted(string sFileName)
		{
			// Both bits are needed, so only ".zpzenc" matches.
			return (EOptions.ZippedEncrypted == (EOptions.ZippedEncrypted & ExtensionOptions(sFileName)));
		}


		/// <summary>
		/// remove any special extension from a filename within a path filename
		/// </summary>
		public static string RemoveSpecialExtension(string sPathFileName)
		{
			// If there is no special extension (return immediate)
			if (EOptions.None == ExtensionOptions(sPathFileName))
			{
				return sPathFileName;
			}

			// For a bare file name the directory is empty, and Combine returns just the name
			// without its extension.
			string sPath = Path.GetDirectoryName(sPathFileName);
			string sFileNoExtension = Path.GetFileNameWithoutExtension(sPathFileName);
			return Path.Combine(sPath, sFileNoExtension);
		}
		/// <summary>
		/// Create a path filename with the appropriate special extension... but
		/// first remove any special extension to create a base path filename
		/// to work with.
		/// </summary>
		/// <param name="sPathFileName"></param>
		/// <param name="fopt"></param>
		/// <returns></returns>
		public static string AddSpecialExtension(string sPathFileName, EOptions fopt)
		{
			// Stripping first keeps extensions from stacking. "d\report.txt.zenc" with Zipped
			// becomes "d\report.txt.zpenc", not "d\report.txt.zenc.zpenc".
			string sPathFileNameNoExtension = RemoveSpecialExtension(sPathFileName);
			string sSpecialExtension = SpecialExtension(fopt);

			// None has no special extension, so the stripped name is returned as it is.
			if (sSpecialExtension == null)
			{
				return sPathFileNameNoExtension;
			}
			else
			{
				return string.Format("{0}{1}", 
					sPathFileNameNoExtension, sSpecialExtension);
			}
		}



	
		static void ExpandFromZipFile(string sfnSource, string sfnTarget)
		{
			using FileStream fsSource = new FileStream(sfnSource, FileMode.Open, FileAccess.Read);
			using FileStream fsTarget = new FileStream(sfnTarget, FileMode.Create);

			using (InflaterInputStream isInflater = new InflaterInputStream(fsSource))
			{
				while (isInflater.CanRead)
				{
					int i32 = isInflater.ReadByte();
					// ReadByte returns -1 at the end of the inflated data, which ends the copy.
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
		static void CompressToZipFile(string sfnSource, string sfnTarget)
		{
			using FileStream fsSource = new FileStream(sfnSource, FileMode.Open, FileAccess.Read);
			using FileStream fsTarget = new FileStream(sfnTarget, FileMode.Create);

			// oddly - this streams is writable ONLY (generates a w-only error). 
			// and not readable 
			using (DeflaterOutputStream osDeflater = new DeflaterOutputStream(fsTarget))
			{
				while (fsSource.CanRead)
				{
					int i32 = fsSource.ReadByte();
					// ReadByte returns -1 at the end of the source file, which ends the copy.
					if (i32 < 0 || i32 > 0xff)
					{
						break;
					}
					osDeflater.WriteByte((byte)i32);
				}
			} 
			fsSource.Flush();
			fsSource.Close();
		}
		


		/// <summary>
		/// Ensure that the encryption bit is set or removed from the eopt string
		/// if a password is supplied or not
		/// </summary>
		/// <param name="eopt">beginning options string</param>
		/// <param name="sPassword">password to set or clear the encrypted flag with</param>
		/// <returns></returns>
		public static EOptions ToggleEncryption(EOptions eopt, string sPassword = null)
		{
			if (!string.IsNullOrEmpty(sPassword))
			{
				eopt |= EOptions.Encrypted;
			}
			else
			{
				// remove encryption option without removing zip option
				eopt = (eopt | EOptions.Encrypted) ^ EOptions.Encrypted;
			}
			return eopt;
		}
		/// <summary>
		/// Encrypt (or not) a file and zip (or not) the file while copying from
		/// a source to a target.
		/// 
		/// Optionally add the special File Extension when copying to a target
		/// </summary>
		/// <param name="eopt">copy </param>
		/// <param name="bAddSpecialExtension">add special extension to the sResultFile</param>
		/// <param name="sPathFile"></param>
		/// <param name="sResultFile">target (place where byte data is written out)</param>
		/// <param name="sPassword">password to use to encrypt or decrypt</param>
		public static void ZipEncryptFile(
												EOptions eopt, bool bAddSpecialExtension,
												string sPathFile,
												string sResultFile = null,
												string sPassword = null)
		{
			if (string.IsNullOrEmpty(sPathFile))
			{
				throw new ArgumentNullException("sPathFile");
			}


			if (!File.Exists(sPathFile))
			{
				throw new ApplicationException("ZipEncryptHandler: input file does not exist");
			}

			// replace the target if it is null or empty
			if (string.IsNullOrEmpty(sResultFile))
			{
				// With the source as target, the same-path check below throws unless a special
				// extension changes the name.
				sResultFile = sPathFile;
			}

			// forgiving error: use the password to set the encryption parameter
			eopt = ToggleEncryption(eopt, sPassword);

			// modify the target extension based on opt and the extesion state
			if (bAddSpecialExtension)
			{
				// This runs before the full-path comparison, so the check sees the final target
				// name.
				sResultFile = AddSpecialExtension(sResultFile, eopt);
			}

			// path names must not match at this point
			sPathFile   = Path.GetFullPath(sPathFile);
			sResultFile = Path.GetFullPath(sResultFile);
			// The comparison ignores case, so names differing only in case count as the same file.
			if (0 == string.Compare(sPathFile, sResultFile, true))
			{
				throw new ApplicationException("ZipEncryptHandler: file source and target are the same");
			}

			// delete the target if it exists for now
			if (File.Exists(sResultFile))
			{
				// File.Copy below does not overwrite, so an existing target must be removed first.
				File.Delete(sResultFile);
			}
			switch (eopt)
			{
			case EOptions.None:
				File.Copy(sPathFile, sResultFile);
				break;
			case EOptions.Encrypted:
			case EOptions.ZippedEncrypted:
				RijndaelStream.ProcessFiles(sPathFile, sResultFile, sPassword, 
					(EOptions.Zipped == (EOptions.Zipped & eopt)), true);
				break;
			case EOptions.Zipped:
				CompressToZipFile(sPathFile, sResultFile);
				break;
			default:
				throw new ApplicationException("ZipEncryptHandler: unknown copy options during copy");
			}

			// use the most recent modification date of the source file as the creation date
			// of the target file
			DateTime dt = ZenraTra.General.FileUtilities.MostRecentModification(sPathFile);
			// This runs only after the target is written, because a failed copy throws before
			// reaching it.
			File.SetCreationTime(sResultFile, dt);

		}

		/// <summary>
		/// Decrypt (or not) a file and unzip (or not) the file while copying from
		/// a source to a target.
		/// </summary>
		/// <param name="eopt">directions on how to decrypt and decompress a file</param>
		/// <param name="bRemoveSpecialExtension">remove the special state file extension on write</param>
		/// <param name="sPathFile">source file</param>
		/// <param name="sResultFile">target file</param>
		/// <param name="sPassword">password needed to decrypt</param>
		public static void UnzipUnencryptFile(
												EOptions eopt, bool bRemoveSpecialExtension,
												string sPathFile, 
												string sResultFile = null, 
												string sPassword = null)
		{
			if (string.IsNullOrEmpty(sPathFile))
			{
				throw new ArgumentNullException("sPathFile");
			}

			if (!File.Exists(sPathFile))
			{
				throw new ApplicationException("ZipEncryptHandler: input file does not exist");
			}

			// replace the target if it is null or empty
			if (string.IsNullOrEmpty(sResultFile))
			{
				sResultFile = sPathFile;
			}

			// preambles: use the password to set the encryption parameter
			if (!string.IsNullOrEmpty(sPassword))
			{
				// Without a password the options stay as given, so an encrypted option then fails
				// below with "missing password".
				eopt = ToggleEncryption(eopt, sPassword);
			}

			// remove special extension from the file name if required
			if (bRemoveSpecialExtension)
			{
				// This runs before the full-path comparison. A source without a special extension
				// and no explicit target therefore fails as "the same".
				sResultFile = RemoveSpecialExtension(sResultFile);
			}

			// path names must not match at this point
			sPathFile   = Path.GetFullPath(sPathFile);
			sResultFile = Path.GetFullPath(sResultFile);
			if (0 == string.Compare(sPathFile, sResultFile, true))
			{
				throw new ApplicationException("ZipEncryptHandler: file source and target are the same");
			}

			// delete the target if it exists for now
			if (File.Exists(sResultFile))
			{
				File.Delete(sResultFile);
			}

			switch (eopt)
			{
			case EOptions.None:
				File.Copy(sPathFile, sResultFile);
				break;
			case EOptions.Encrypted:
			case EOptions.ZippedEncrypted:
				if (string.IsNullOrEmpty(sPassword))
				{
					throw new ApplicationException("ZipEncryptHandler: missing password");
				}

				// The final false selects decryption, and the Zipped bit asks for decompression
				// too.
				RijndaelStream.ProcessFiles(sPathFile, sResultFile, sPassword,
					(EOptions.Zipped == (EOptions.Zipped & eopt)), false);

				break;
			case EOptions.Zipped:
				ExpandFromZipFile(sPathFile, sResultFile);
				break;
			default:
				throw new ApplicationException("ZipEncryptHandler: unknown copy options during copy");
			}
			// use the most recent modification date of the source file as the creation date
			// of the target file
			DateTime dt = ZenraTra.General.FileUtilities.MostRecentModification(sPathFile);
			File.SetCreationTime(sResultFile, dt);
		}	
	}
}
