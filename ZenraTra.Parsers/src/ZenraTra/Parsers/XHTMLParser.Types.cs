namespace ZenraTra.Parsers
{
   public partial class XHTMLParser
      {
		/// <summary>
		/// Grammatical roles for entities scanned by the XNode parser.
		/// </summary>
		public enum EEntityRole
			{
			/// <summary>
			/// Zero, so an EntityHolder built without a role, or a default value, reads as
			/// unassigned.
			/// </summary>
			Unknown = 0,
			TagName,
			AttrName,
			AttrValue
			}

		/// <summary>
		/// Document flavors recognized from the DOCTYPE declaration.
		/// </summary>
		public enum EDoctype
			{
			Unknown = 0,
			XHTML,
			HTML
			}

		/// <summary>
		/// Creates the node representing a tag.
		/// </summary>
		public delegate XNode MakeNodeDelegate(XNode xndParent);

		/// <summary>
		/// Client validation hook for a parsed node.
		/// </summary>
		public delegate void ValidateNode(XNode xnd);
		}
   }
