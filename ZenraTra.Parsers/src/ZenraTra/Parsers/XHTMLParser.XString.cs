using System.Text;
using System.Collections.Generic;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This class defines an improved string-building object useful in XML processing
	/// </summary>
	public class XString
		{
		/// <summary>
		/// default ctor
		/// </summary>
		public XString()
			: this(bAllowNlOverrideDefault)
			{
			}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="bAllowNL">true to allow parsing of carriage-return/linefeed sequences</param>
		public XString(bool bAllowNL)
			{
			bAllowNLOverride = bAllowNL;
			}

		/// <summary>
		/// Determines the behavior of the string builder with respect to 
		/// assembling a string which may contain CR/LF sequences.
		/// </summary>
		public bool AllowNL
			{
			get { return bAllowNLOverride; }
			set { bAllowNLOverride = value; }
			}

		/// <summary>
		/// Append helper
		/// </summary>
		/// <param name="s">string to append with no embedded nulls</param>
		public void Append(string s)
			{
			foreach (var ch in s)
				Append(ch);
			}

		/// <summary>
		/// Appends a character onto a string.  Has less runtime overhead
		/// than the string appender because we don't handle strings of
		/// unknown content.
		/// </summary>
		/// <param name="ch">character to append</param>
		public void Append(char ch)
			{
			Append(ch, bAllowNLOverride);
			}

		/// <summary>
		/// Appends a character onto a string.  Has less runtime overhead
		/// than the string appender because we don't handle strings of
		/// unknown content. Caller provides NL suppression logic on a char-by-char basis
		/// </summary>
		/// <param name="ch">character to append</param>
		/// <param name="bAllowNL">override for NL suppression</param>
		public void Append(char ch, bool bAllowNL)
			{
			// char is unsigned, so this test only drops the NUL character. NUL never reaches the
			// builder through any Append overload.
			if (ch <= 0)
				return;
			// CR and LF are dropped one at a time with nothing put in their place, so "a\r\nb"
			// becomes "ab".
			if (!bAllowNL && (('\r' == ch) || ('\n' == ch)))
				return;
			sbld.Append(ch);
			}

		/// <returns>The string contents of this object</returns>
		public StringBuilder Text
			{
			// This is the live builder, not a copy. Appending through it skips the NUL and newline
			// filtering above.
			get { return sbld; }
			}

		/// <returns>Readable dump of this object</returns>
		public override string ToString()
			{
			return sbld.ToString();
			}

		/// <returns>Readable dump of this object</returns>
		public static implicit operator string(XString xs)
			{
			return xs.ToString();
			}

		/// <returns>the parsing state of this string relative to its own quotation state.</returns>
		public bool InQuotation()
			{
			// Only the outermost quote is tracked, so the stack never holds more than one char.
			// For name="it's" the apostrophe is ignored and the result is false; for name='x the
			// result is true.
			var stkch = new Stack<char>();
			foreach (var ch in sbld.ToString())
				{
				if ('"' == ch || '\'' == ch)
					{
					if (stkch.Count > 0 && stkch.Peek() == ch)
						stkch.Pop(); // close quote
					else if (stkch.Count == 0) // the other quote is literal inside a quotation
						stkch.Push(ch);
					}
				}
			return stkch.Count > 0;
			}

		/// <summary>
		/// default state of NL override in string assembly
		/// </summary>
		private static bool bAllowNlOverrideDefault = true;

		/// <summary>
		/// specific state of this string's NL assembly mode
		/// </summary>
		private bool bAllowNLOverride = bAllowNlOverrideDefault;

		/// <summary>
		/// underlying storage
		/// </summary>
		private StringBuilder sbld = new StringBuilder();
		}
   }
}
