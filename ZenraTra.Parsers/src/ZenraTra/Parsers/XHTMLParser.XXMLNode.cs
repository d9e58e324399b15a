namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Subclasses of this class represented XML nodes
	/// </summary>
	public class XXMLNode : XNode
		{
		/// <summary>
		/// Unlike ASP's '%', '?' has no token of its own in XTokens; it classifies as Unknown.
		/// </summary>
		private static char chClosureXml = '?';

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
			get { return chClosureXml; }
			}

		/// <returns>The current value of the tag closure char for this node type</returns>
		public override char ClosureChar
			{
			// Returns the same private static value as TagClosureChar, shared by every XXMLNode.
			get { return chClosureXml; }
			}

		/// <summary>
		/// Standard ctor
		/// </summary>
		public XXMLNode(XHTMLParser Parser, XNode xndParent)
			: base(Parser, xndParent)
			{
			}
		}
   }
}
