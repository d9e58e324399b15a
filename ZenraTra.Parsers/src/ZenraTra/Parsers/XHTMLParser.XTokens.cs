using System;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Parsing tokens for XHTML files
	/// </summary>
	public static class XTokens
		{
		/// <summary>
		/// Possible token values
		/// </summary>
		public enum EToken
			{
			None = 0,
			TagOpen,
			TagClose,
			RHSMark,
			QuoteMark,
			EntityMark,
			ClosureMark,
			WhiteSpace,
			Bang,
			EOF,
			ASPMark,
			At,
			Unknown,
			}

		/// <summary>
		/// Determines the token classification of an input character
		/// </summary>
		/// <param name="ich">Input character, or EOF</param>
		/// <returns>Detected token</returns>
		public static EToken Token(int ich)
			{
			// Any negative value, such as -1 from a reader, is EOF. Only then is the value
			// narrowed to char.
			if (ich < 0)
				return EToken.EOF;
			else
				return Token((char)ich);
			}

		/// <summary>
		/// Determines the token classification of an input character
		/// </summary>
		/// <param name="ch">Input character</param>
		/// <returns>Detected token</returns>
		public static EToken Token(char ch)
			{
			if (ch < 0)	// only EOF is negative
				return EToken.EOF;

			// Checked before the switch, so tabs, newlines and any other Unicode whitespace all
			// classify as WhiteSpace.
			if (char.IsWhiteSpace(ch))
				return EToken.WhiteSpace;

			var etk = EToken.Unknown;
			switch (ch)
				{
				case '<':
					etk = EToken.TagOpen; break;

				case '>':
					etk = EToken.TagClose; break;

				case '\'':
				// Both quote styles share one token. The actual character has to be kept
				// separately, as EntityHolder.ichQuote does.
				case '"':
					etk = EToken.QuoteMark; break;

				case '=':
					etk = EToken.RHSMark; break;

				case '&':
					etk = EToken.EntityMark; break;

				case '/':
					etk = EToken.ClosureMark; break;

				case '!':
					etk = EToken.Bang; break;

				case '%':
					etk = EToken.ASPMark; break;

				case '@':
					etk = EToken.At; break;

				// '#', '$' and '?' fall through to Unknown, so IsNameToken treats them as name
				// characters.
				case '#':
				case '$':
				case '?':
				default:
					break;
				}

			return etk; // others are don't cares for actual XHTML
			}

		/// <summary>
		/// character value conversion
		/// </summary>
		/// <param name="etk"></param>
		/// <returns>representative char of those tokens that represent delimiters</returns>
		public static char GetChar(EToken etk)
			{
			var ch = '\0';
			switch (etk)
				{
				case EToken.ClosureMark:
					ch = '/';
					break;

				case EToken.EntityMark:
					ch = '&';
					break;

				case EToken.QuoteMark:
					// Always a double quote, whichever quote was read. A single quote does not
					// round-trip through Token and GetChar.
					ch = '"';
					break;

				case EToken.RHSMark:
					ch = '=';
					break;

				case EToken.TagClose:
					ch = '>';
					break;

				case EToken.TagOpen:
					ch = '<';
					break;

				case EToken.WhiteSpace:
					// Every whitespace character maps back to a single space.
					ch = ' ';
					break;


				case EToken.Bang:
					ch = '!';
					break;

				case EToken.ASPMark:
					ch = '%';
					break;

				case EToken.At:
					ch = '@';
					break;

				// None, EOF and Unknown give '\0'.
				default:
					break; // don't care for XHTML
				}

			return ch;
			}

		/// <summary>
		/// Returns true iff a term might be part of a tag name.
		/// </summary>
		/// <param name="etk"></param>
		/// <returns></returns>
		public static bool IsNameToken(EToken etk)
			{
			// Bang, ASPMark and At count as name characters. A tag name that begins with '!', '%'
			// or '@' therefore scans as one name.
			return EToken.Unknown == etk		||
				   EToken.Bang == etk			||
				   EToken.ASPMark == etk		||
				   EToken.At == etk;
			}
		}
   }
}
