namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This is a node type for anchoring node navigation
	/// </summary>
	public class XNodeAnchor : XNode
		{
		/// <summary>
		/// The constructor sets up node ancestry for the parse operation
		/// </summary>
		/// <param name="xParser">Target XNode</param>
		public XNodeAnchor(XHTMLParser xParser)
			: base(xParser)
			{
			}
		}
   }
}
