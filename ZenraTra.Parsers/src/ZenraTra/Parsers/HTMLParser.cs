using ZenraTra.General;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// Summary description for HTMLParser.
	/// </summary>
	public abstract class HTMLParser : XHTMLParser
	{
		public HTMLParser()
		{
			Doctype = EDoctype.HTML;
			DoctypeVersion = "4.01";
		}

		override internal void DoctypeNotify(XHTMLParser.XDoctypeNode xnd)
		{
			// The doctype is captured before the base call overwrites it, so a changed value means
			// the declared DOCTYPE is not HTML.
			EDoctype eLocalDtype = Doctype; // parent's type, for sure

			base.DoctypeNotify (xnd); // overwrites

			if(eLocalDtype != this.Doctype)
				throw new XHTMLParserException(xnd, "DOCTYPE invalid for HTML document");
		}
	} // HTMLParser
} // ZenraTra.Parsers
