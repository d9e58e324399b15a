using System;
using System.Text.RegularExpressions;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Class representing an XHTML or XML document type description
	/// </summary>
	public class XDoctypeNode : XNode
		{
		/// <returns>how to parse this magic tag</returns>
		public static string TagDoctype
			{
			get { return sTagDoctype; }
			}

		/// <returns>category of specification, typically "html" or "xhtml"</returns>
		public string DocumentCategory
			{
			get { return sDocType; }
			}

		/// <returns>public or private code</returns>
		public string DTDType
			{
			get { return sDtdType; }
			}

		/// <returns>model version indicator, 0.0 for example</returns>
		public string Version
			{
			get { return sVersion; }
			}

		/// <returns>a language, typically "en"</returns>
		public string Language
			{
			get { return sLanguage; } 
			}

		/// <returns>additional specificayion</returns>
		public string Qualifier
			{
			get { return sQualifier; }
	 		}

		/// <returns>scanned document type</returns>
		public EDoctype DocType
			{
			get { return edt; }
			}

		/// <returns>specification location</returns>
		public string Uri
			{
			get { return sUri; }
			}

		/// <returns>international string corresponding to this doctype</returns>
		public string Identifier
			{
			get { return sIdentifier; }
			}

		/// <returns>public identifier string used to specify this document type</returns>
		public string PublicID
			{
			get { return sPublicID; }
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XDoctypeNode(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
			{
			}

		/// <summary>
		/// Standard parse routine for doctypes
		/// </summary>
		public override void Parse()
			{
			base.Parse();

			if (!ReparseAttributes())
				throw new XHTMLParserException(this, "invalid/unparsable DOCTYPE declaration");

			// The parser is notified only after a successful reparse, because a failure throws
			// first.
			Parser.DoctypeNotify(this);
			}

		/// <returns>successful parse</returns>
		internal bool ReparseAttributes()
			{
			// With fewer than three attributes, relaxed parsing succeeds with only the HTML type
			// set, and every string property stays null.
			if (Attributes.Count < 3)
			 	{
				if (Parser.bRelaxed) // some HTML specs can lack the info we want to parse (recall if not relaxed things like missing URI cause parse errors)
					{
					edt = EDoctype.HTML; // implicit in any case
					return true;
			 		}
				return false; // not complete without at least two args to DOCTYPE
				}

			// for example

			// <!DOCTYPE		v	"-//WAPFORUM//DTD XHTML Mobile 1.0//EN"
			//						"http://www.wapforum.org/DTD/xhtml-mobile10.dtd">

			sDocType = Attributes[0].Attribute;

			// This is an ordinal, case-sensitive compare, so both "public" and SYSTEM doctypes
			// fail.
			if (Attributes[1].Attribute != "PUBLIC") // don't underestimate Intiial Cap
				{
				return false; // we only parse public doctypes
				}
			sPublicID = Attributes[2].Attribute;

			var xp = Attributes[2];
			var sIdent = xp.Attribute;
			sIdentifier = sIdent;
			// The search is unanchored, so the double quotes kept around quoted attribute strings
			// do not matter. For example, "-//W3C//DTD XHTML 1.0 Strict//EN" gives h=XHTML, v=1.0,
			// t=Strict and l=EN. An identifier without "-//W3C//DTD", like the WAPFORUM one above,
			// fails.
			var sRegex = @"-//W3C//DTD\s*(?<h>\w+)\s*(?<v>\d+\.\d+)\s*(?<t>\w*)//(?<l>\w+)";
			var regex = new Regex(sRegex, RegexOptions.IgnoreCase);
			var mtch = regex.Match(sIdent);

			if (!mtch.Success)
				{
				return false;
				}

			sDtdType = mtch.Result("${h}");  // performance note: the result of MatchCollection (regardless of what the Java folks might say) can't be faster
			sVersion = mtch.Result("${v}");
			sQualifier = mtch.Result("${t}");
			sLanguage = mtch.Result("${l}");
			if (sLanguage != null)
				sLanguage = sLanguage.ToLower(); // really tired of seeing EN

			// The string fields above stay assigned even when the category is rejected here.
			switch (sDtdType.ToLower())
				{
				case "xhtml":
					edt = EDoctype.XHTML;
					break;
				case "html":
					edt = EDoctype.HTML;
					break;
				default:
					return false; // missing
				}

			if (Attributes.Count > 3) // we don't really care about this because who's ever going to examine some location URI, hopefully it's fake too
				{
                sUri = Attributes[3].Attribute;
				// Quoted strings arrive with their double quotes. Every double quote in the value
				// is removed, not only the outer pair.
				if (sUri[0] == '"')
					sUri = sUri.Replace("\"", ""); // a bit crude but closer to the truth than trimming double quote specifically into the renderered value
				}

			return true;
			}

		/// <summary>
		/// use lower cased version for comparison -- this tag is present as uppercase ONLY by
		/// most designer tools, whereas Eclipse correctly renders lower case.  Trivial modifications
		/// are, of course, also possible for the remaining source files.
		/// </summary>
		protected static string sTagDoctype = "!DOCTYPE";
		private string sIdentifier, sPublicID, sDocType, sDtdType, sVersion, sLanguage, sQualifier, sUri;
		private EDoctype edt;
		}
   }
}
