using System.Text;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// The purpose of this class is not to process script, but to 
	/// allow client-defined script/xml/asp logic to safely ignore these.
	/// This is the script node parser.
	/// </summary>
	public class XScript : XTextBase
		{
		/// <returns>how to parse script tags</returns>
		public static string TagScript
			{
			// Lowercase, to match keys produced by XTagInfo.MakeKey.
			get { return sTagScript; }
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XScript(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
			{
			}

		/// <summary>
		/// Customization of content parser
		/// </summary>
		internal override void ParseChildren()
			{
			// accumulate script
            // There are situations in which the parser can be fooled by quoted strings into thinking that a closing
            // script tag is not there, but only commented out If these aren't handled carefully, we might lose countless markup below here.
            // There is a simple enough protocol that can apparently be utilized by the literal code stream:
            // Never use the sequence "</script" anywhere in a script block except to terminate it proper.
            // if the strings "<script" and "</script" must be present anywhere in the literals, it should be
            // sufficient to utilize some hideous constants, say "<s_cript" and "</s_cript" somehow, and the
            // caller can expect to translate these properly to the desired "<script" and "</script" on output.
            sText = ParseCodeString("</script", true);

			var xsText = new XString();
			// Once the script text is read, a closing tag must follow. If it doesn't, this throws
			// rather than continuing.
			if (!ParseEndTag(xsText))
				throw new XHTMLParserException(this, "invalid closing tag on <script>");

			Parser.Trace(this, 1, "Script Code", sText);
			}

		/// <summary>
		/// override prevents collection of script text as child node content
		/// </summary>
		internal override void InnerText(StringBuilder sb)
		{
		}

		/// <summary>
		/// use lower cased version for comparison -- this tag is present uppercase only for
		/// most designer tools, which correctly render to lower case.
		/// </summary>
		protected static string sTagScript = "script";
		}
   }
}
