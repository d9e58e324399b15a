using System.Text;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This class is a parser for bang-bang comment nodes
	/// </summary>
	public class XComment : XText
		{
		/// <returns>how to parse bang nodes</returns>
		public static string TagComment
			{
			get { return sTagComment; }
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XComment(XHTMLParser xParser, XNode xnParent, string sText)
			: base(xParser, xnParent, sText, TagComment)
			{
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XComment(XHTMLParser xParser, XNode xnParent)
			: base(xParser, xnParent, null, TagComment)
			{
			}

		/// <summary>
		/// Customization of comment content parser
		/// </summary>
		public override void Parse()
			{
			StringBuilder sb = new StringBuilder();
			int ichdash = 0, ich = 0;
			char ch = '\0';
			while (true)
				{
				// Reads until two or more dashes are followed by '>'; EOF (a value of zero or
				// less) throws.
				ich = Parser.GetNextChar();
				if (ich <= 0)
					throw new XHTMLParserException(this, "unexpected EOF in comment");

				ch = (char) ich;
				sb.Append(ch);

				if (ch == '-')
					ichdash++;
				else
					{
					// A third dash keeps counting, so "--->" also ends the comment; any other
					// character resets the count.
					if (ichdash >= 2 && ch == '>')
						break;
					else
						ichdash = 0;
					}
				}
			string s = sb.ToString();
			// Removes the final "-->": " hi -->" gives " hi ", and " hi --->" keeps one dash, as "
			// hi -".
			sText = s.Substring(0, s.Length - 3);

			SetClosed();

			Parser.Trace(this, 0, "Comment", Text);
			}

		/// <summary>
		/// Comments intentionally have no inner text
		/// </summary>
		internal override void InnerText(StringBuilder sb)
		{
		}

		/// <summary>
		/// This is a comment tag for internal use within the XHTMLParser
		/// </summary>
		protected static string sTagComment = "!--";
		}
   }
}
