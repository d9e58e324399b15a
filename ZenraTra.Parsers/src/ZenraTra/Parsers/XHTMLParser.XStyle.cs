using System.Text;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This is the style tag parser.
	/// </summary>
	public class XStyle : XTextBase
		{
		/// <returns>how to parse style tags</returns>
		public static string TagStyle
			{
			// AugmentTagInfo registers MakeStyle under this name, so only a tag matching it gets
			// the style parser.
			get { return sTagStyle; }
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XStyle(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
			{
			}

		/// <summary>
		/// Customization of content parser
		/// </summary>
		internal override void ParseChildren()
			{
			// accumulate style
            // There are situations in which the parser can be fooled by quoted strings into thinking that a closing
            // style tag is not there, but only commented out If these aren't handled carefully, we might lose countless markup below here.
            // There is a simple enough protocol that can apparently be utilized by the literal code stream:
            // Never use the sequence "</style" anywhere in a style block except to terminate it proper.
            // if the strings "<style" and "</style" must be present anywhere in the literals, it should be
            // sufficient to utilize some hideous constants, say "<s_cript" and "</s_cript" somehow, and the
            // caller can expect to translate these properly to the desired "<style" and "</style" on output.
            sText = ParseCodeString("</style", true);

			// ParseEndTag needs a buffer, but its contents are not used afterwards.
			var xsText = new XString();
			// There is no recovery here. A bad closing tag aborts the whole parse through the
			// exception.
			if (!ParseEndTag(xsText))
				throw new XHTMLParserException(this, "invalid closing tag on <style>");

			Parser.Trace(this, 1, "Style Tag", sText);
			}

		/// <summary>
		/// override prevents collection of style text as child node content
		/// </summary>
		internal override void InnerText(StringBuilder sb)
		{
		}

		/// <summary>
		/// use lower cased version for comparison -- this tag is present uppercase only for
		/// most designer tools, which correctly render to lower case.
		/// </summary>
		protected static string sTagStyle = "style";
		}
   }
}
