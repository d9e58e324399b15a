using System;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Subclasses of this class represented ASP nodes
	/// </summary>
	public class XASPNode : XNode
		{
		/// <summary>
		/// '%' is the character XTokens classifies as ASPMark. ParseAspCodeAttribute relies on that
		/// to check the terminator.
		/// </summary>
		private static char chClosureAsp = '%';

		/// <summary>
		/// The following symbol serves double duty.  Within all nodes it acts as a closing
		/// tag delimiter, i.e. </something>, within ASP nodes <% ... */%>, and within XML
		/// nodes <? ...  ?>.  If used in an attribute list with trailing white space,
		/// terminates attribute parsing.  In ASP/XML code functions, it is treated as a NOP
		/// and if present causes abrupt halt in the scan of the accumulated code, assuming
		/// </script> isn't found first, for example.
		/// </summary>
		public static char TagClosureChar
			{
			get { return chClosureAsp; }
			}

		/// <returns>The current value of the tag closure char for this node type</returns>
		public override char ClosureChar
			{
			get { return chClosureAsp; }
			}

		/// <summary>
		/// standard ctor
		/// </summary>
		public XASPNode(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
			{
			}

		/// <summary>
		/// Reformats the basic parser to support the ability of ASP tags to 
		/// have code in the attribute position.
		/// </summary>
		protected override void ParseAttributes()
			{
			// ASPCode is the single bit 0x10, so a nonzero masked value means the flag is set. For
			// example, 0x14 & 0x10 gives 0x10.
			if ((TagInfo().Info & XTagInfo.EInfo.ASPCode) > 0)
				ParseAspCodeAttribute();
			else
				base.ParseAttributes(); // might be attributes scanned
			}

		/// <summary>
		/// Advances past embedded code within an ASP tag.
		/// </summary>
		protected void ParseAspCodeAttribute()
			{
			string sAttrBlock = ParseCodeString("%>", false);
			// After the code is scanned, the next character must be the '%' of the closing "%>".
			// Anything else, including EOF, throws.
			int ich = Parser.GetNextChar();
			var etk = XTokens.Token(ich);
			if (XTokens.EToken.ASPMark != etk)
				throw new XHTMLParserException(this, "Unexpected ASP attribute termination");
			Parser.PutBackChar(ich); // regurgitate the ASPMark before the TagClose put back

			// The whole trimmed code block becomes the attribute name with a null value. ToString
			// therefore renders it bare, with no '='.
			XPair xp = MakeAttrPair(sAttrBlock.Trim(), null, XPair.EQuote.Unquoted);

			Attributes.Add(xp);
			Parser.Trace(this, 1, "Attribute (ASP Code)", xp.ToString());
			}
		}
   }
}
