using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace ZenraTra.Encryption
{
  /// <summary>
  /// Class that can compute the Sha hash of a file and encode it as text.
  /// </summary>
  public class ShaHash
  {
    public enum EncodeStyle
    {
      Dig,				    /// <summary>three decimal digits</summary> 
      Hex,			      /// <summary>text representation of hex</summary>
      Base64			    /// <summary>Base64 encode</summary>
    }

    /// <summary>
    /// This method takes an array of bytes and an encdoding flag and returns
    /// a string representing the bytes as specified in the encoding flag.
    /// </summary>
    /// <param name="arrInput">array of bytes to be encoded as text</param>
    /// <param name="encode">untypical of the enum EncodeStyle (which of these should it
    /// be, 'Dig', 'Hex' or 'Base64'</param>
    /// <returns>text string of the result </returns>
    private static String ByteArrayToString(byte[] arrInput, EncodeStyle encode)
    {
      // Capacity is only a starting size. Hex and digit output outgrow it, and the builder grows
      // as needed.
      StringBuilder sOutput = new StringBuilder(arrInput.Length);
      // Base64 encodes the whole array at once, so it returns before the per-byte loop. SHA-1's 20
      // bytes give 28 characters.
      if (EncodeStyle.Base64 == encode)
      {
        return Convert.ToBase64String(arrInput);
      }
      // Hex gives two uppercase characters per byte (40 for SHA-1). Dig gives three zero-padded
      // digits per byte (60 for SHA-1).
      for (int i=0; i < arrInput.Length; i++)
      {
        switch (encode)
        {
          case EncodeStyle.Dig:					// three decimal digits
            sOutput.Append(arrInput[i].ToString("D3"));
            break;
          case EncodeStyle.Hex:					// text representation of hex
            sOutput.Append(arrInput[i].ToString("X2"));
            break;
        }
      }
      return sOutput.ToString();
    }

    /// <summary>
    /// Compute the SHA1 hash of the given file and encode it as text.
    /// </summary>
    /// <param name="filePath">path of the file to be hashed</param>
    /// <param name="encode">how the hash should be encoded as text</param>
    /// <returns>text representation of the hash</returns>
    public static String SHA1HashEncode(String filePath, EncodeStyle encode)
    {
      SHA1 sha1 = new SHA1CryptoServiceProvider();
      byte[] hashValue;
      string hashCode="";
      using (StreamReader reader = new System.IO.StreamReader(filePath))
      {
        // Hashes the raw bytes of the underlying stream. The reader never decodes them as text.
        hashValue = sha1.ComputeHash(reader.BaseStream);
        hashCode = ByteArrayToString(hashValue, encode);
      }
      return hashCode;
    }
  }
}
