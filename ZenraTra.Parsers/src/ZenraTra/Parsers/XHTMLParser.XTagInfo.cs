using System;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This class describes a tag along with certain pre-evaluated behaviors.
	/// These descriptors can be used to override the behavior of the parser for
	/// certain tags.
	/// </summary>
	public class XTagInfo
		{
		/// <summary>
		/// Info flags
		/// </summary>
		[Flags]
		public enum EInfo
			{
			/// <summary>
			/// Each flag is a distinct bit, so flags can be combined with SetTagInfo(eif, true) and
			/// tested with '&amp;'. A new flag needs an unused bit such as 0x80.
			/// </summary>
			None			= 0x00,
			SelfClosing		= 0x01,
			NeverClosing	= 0x02,
			ASPCommand		= 0x04,
			Doctype			= 0x08,
			ASPCode			= 0x10,
			XML				= 0x20,
			HTML			= 0x40,
			}

		/// <returns>Normalized tag name, which is tolower for purposes of dict key value</returns>
		public static string MakeKey(string sTag)
			{
			// Folds case so "SCRIPT" and "Script" share the key "script". A null tag throws
			// NullReferenceException.
			return sTag.ToLower();
			}

		/// <summary>
		/// Basic ctor
		/// </summary>
		public XTagInfo(string sTag, EInfo eif, MakeNodeDelegate maker)
			{ this.sTag = sTag; this.eif = eif; this.maker = maker; }
		/// <summary>
		/// Basic ctor
		/// </summary>
		public XTagInfo(string sTag, EInfo eif)
			: this(sTag, eif, null)
			{
			}

		/// <returns>standard read of tag name</returns>
		public string Tag
			{
			get { return sTag; }
			}

		/// <returns>dict key based on tag name suitable for look-up</returns>
		internal string Key
			{
			// Computed on each read from sTag. Tag keeps the original casing.
			get { return MakeKey(sTag); }
			}

		/// <returns>qualifying information about this tags behavior/status</returns>
		public EInfo Info
			{
			get { return eif; }
			}

		/// <returns>a function hook to override the creation of the XNode representing this tag</returns>
		internal MakeNodeDelegate Maker
			{
			set { maker = value; }
			get { return maker; }
			}

		/// <summary>
		/// May augment tag info
		/// </summary>
		/// <param name="eif">new component tag info</param>
		/// <param name="bAdd">iff true, the new component tag info is added, else its replaces the original tag info</param>
		public void SetTagInfo(EInfo eif, bool bAdd)
			{
			// With bAdd, SelfClosing 0x01 plus XML 0x20 gives 0x21. Without it, earlier flags are
			// dropped.
			if (bAdd)
				this.eif |= eif;
			else
				this.eif = eif;
			}

		private string sTag;
		private EInfo eif;
		private MakeNodeDelegate maker;
		}

	/// <summary>
	/// Defines a container for tag-associated attributes
	/// </summary>
	public class XPairList : System.Collections.Generic.List<XPair>
		{
		public XPairList()
			{
			}
		}

	/// <summary>
	/// This members of this class hold state for the partial results of 
	/// certain parsing scenarios  Although an attribute value or tag name or attribute name
	/// might be expected to be broken up only by whitespace, all sorts of kooky delimiters
	/// can break the enties apart.
	/// </summary>
	public class EntityHolder
		{
		public EEntityRole eRole;
		public XString xs;
		public int ich;
		public bool bQuoted;
		public int ichQuote;
		public XTokens.EToken etk;

		/// <summary>
		/// Ctor for creating entity holders.
		/// </summary>
		/// <param name="eRole"></param>
		public EntityHolder(EEntityRole eRole)
			{
			Reset(eRole);
			}

		/// <summary>
		/// Ctor for creating entity holders with deferred role assignment
		/// </summary>
		public EntityHolder()
			{
			Reset(EEntityRole.Unknown);
			}

		/// <summary>
		/// Resets the holder to receive a new entity
		/// </summary>
		/// <param name="eRole">The context for which the next entity will be scanned from the input stream</param>
		public void Reset(EEntityRole eRole)
			{
			this.eRole = eRole;
			Reset();
			}

		/// <summary>
		/// Resets the holder to receive a new entity
		/// </summary>
		public void Reset()
			{
			// A new XString is assigned rather than cleared, so any reference taken before Reset
			// keeps the earlier text.
			this.xs = new XString();
			// -1 means no position and no quote character recorded yet.
			ich = ichQuote = -1;
			bQuoted = false;
			etk = XTokens.EToken.None;
			}

		/// <returns>The quoting syntax of the current entity</returns>
		public XPair.EQuote QuoteType
			{
			get
				{
				if (!bQuoted)
					return XPair.EQuote.Unquoted;
				return XPair.ConvertQuote((char) ichQuote);
				}
			}
		}
   }
}
