using System;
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
}
