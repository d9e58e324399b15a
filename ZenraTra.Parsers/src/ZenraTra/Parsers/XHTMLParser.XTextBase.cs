using System.Text;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Base class for literal text and embedded code nodes
	/// </summary>
	public abstract class XTextBase : XNode
		{
		/// <summary>
		/// static for convenience for literal manipulations
		/// </summary>
		public static string GetHTMLEncode(string s)
			{
			return System.Web.HttpUtility.HtmlEncode(s);
			}

		/// <summary>
		/// static for convenience for literal manipulations
		/// </summary>
		public static string GetHTMLDecode(string sHtml)
			{
			return System.Web.HttpUtility.HtmlDecode(sHtml);
			}


		/// <summary>
		/// Default node
		/// </summary>
		/// <param name="xndParent"></param>
		public XTextBase(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
		{
		}

		public XTextBase(XHTMLParser Parser, XNode xndParent, string sText)
			: this(Parser, xndParent)
			{
            this.sText = sText;
			}

		/// <summary>
		/// Literal text accessor
		/// </summary>
		public string Text
			{
			get { return sText; }
			set { sText = value; }
			}

		internal override void InnerText(StringBuilder sb)
			{
			// Own text is decoded and precedes the children's text. For example, "a &amp; b"
			// contributes "a & b".
			sb.Append(GetHTMLDecode(Text));
			base.InnerText(sb);
			}

		/// <summary>
		/// literal text or code of this node
		/// </summary>
		protected string sText;
		}
   }
}
