using System;
using System.Text;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This class encodes plain text data.  It is the default node when
	/// a particular tag cannot be recognized.  XHTML is highly forgiving
	/// and often tags serve purposes mainly to display text.  We don't
	/// specially act on this data although of course it is rebuildable.
	/// </summary>
	public class XText : XTextBase
		{
		/// <summary>
		/// The parser uses this tag name for literal text.  If the client
		/// should use their own canonical tag name for literal text, this 
		/// accessor will obtain the means to do so.
		/// </summary>
		public static string TextTagName
			{
			get { return sTagName; }
			}

		/// <summary>
		/// Creates simple literal
		/// </summary>
		public XText(XHTMLParser xParser, XNode xnParent, string sText)
			: this(xParser, xnParent, sText, sTagName)
			{
			}

		/// <summary>
		/// Used by the comment parser, which used to subclass XText
		/// </summary>
		internal XText(XHTMLParser xParser, XNode xnParent, string sText, string sTag)
			: base(xParser, xnParent, sText)
			{
            // The comment parser passes its own tag here, while plain literals get sTagName.
            Tag = sTag;
			}

		/// <returns>true iff the contents of this string contain any native language translatable content</returns>
		public bool IsTranslatable
			{
			 get { return IsTranslatableString(sText); }
			}

		/// <returns>true iff the contents of this string contain pure whitespace</returns>
		public bool IsWhitespace()
			{
			// A null text counts as whitespace, so an empty literal is treated the same as a blank
			// one.
			if (sText == null)
				return true;
			foreach (char ch in sText)
				{
				if (!char.IsWhiteSpace(ch))
					return false;
				}
			return true;
			}

		/// <returns>The text form of this literal text with any HTML encoding of less-thens and greater-thens</returns>
		public string GetHTMLEncode()
			{
			// The text is trimmed first, so leading and trailing whitespace does not survive the
			// encode.
			return GetHTMLEncode(Text.Trim());
			}

		/// <summary>
		/// Scans HTML input and stores it as a desired
		/// </summary>
		/// <param name="sHtml">Proper HTML</param>
		/// <remarks>once set by this function, the encode/decode routines should always work</remarks>
		public void SetHTMLDecode(string sHtml)
			{
			sText = GetHTMLDecode(sHtml);
			}

		/// <summary>
		/// Replaces CR/LF sequences with "\r" and "\n"
		/// </summary>
		/// <param name="s">String to normalize</param>
		/// <returns>Normalized string where backslash-r and n-backslash replace carriage-return/newline</returns>
		/// <remarks>not so great for internationalization, intrinsically too!  not embedded designed, total side-bar for dev only</remarks>
		public static string RevealWhitespace(string s)
			{
			var sb = new StringBuilder();
			foreach (char ch in s)
				{
				// Anything below space or classed as whitespace is escaped, except the space
				// itself. A non-breaking space, U+00A0, therefore becomes "\0xa0".
				if (ch >= ' ' && !char.IsWhiteSpace(ch))
					sb.Append(ch);
				else
					{
					switch (ch)
						{
						case '\r':
							sb.Append("\\r");
							break;
						case '\n':
							sb.Append("\\n");
							break;
						case '\t':
							sb.Append("\\t");
							break;
						case ' ':
							sb.Append(' ');
							break;
						default:
							// The hex is lowercase without padding: U+001B gives "\0x1b" and
							// U+0007 gives "\0x7".
							string sch = string.Format("\\0x{0:x}", (int) ch);
							sb.Append(sch);
							break;
						}
					}
				}
			return sb.ToString();
			}

		/// <summary>
		/// This is the literal text tag for internal use within the XHTMLParser
		/// </summary>
		protected static readonly string sTagName = "Literal";
		}
   }
}
