using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// Create a parsable node list from an XHTML text source
	/// </summary>
	public abstract partial class XHTMLParser : System.Collections.Generic.IEnumerable<XHTMLParser.XNode>
	{
		/// <summary>
		/// ctor
		/// </summary>
		public XHTMLParser()
		{
			// The anchor must exist before AugmentTagInfo runs. That call is virtual and made from
			// the base ctor, so an override runs after derived field initializers but before the
			// derived ctor body.
			xnAnchor = new XNodeAnchor(this);
			AugmentTagInfo();
		}

		/// <summary>
		/// Supplies the next raw character of the XHTML source
		/// </summary>
		/// <returns>negative value indicates EOF</returns>
		public abstract int GetNextCharBase();

		/// <summary>
		/// Raised for every child node once it has been parsed
		/// </summary>
		public event ValidateNode ValidateNodeEvent;

		/// <summary>
		/// Determines whether a string holds any letter outside of an HTML entity reference
		/// </summary>
		/// <param name="s">string to examine</param>
		/// <returns>true iff a letter was found outside of an entity reference</returns>
		public static bool IsTranslatableString(string s)
			{
			// Null and empty both count as not translatable.
			if (s == null || s.Length == 0)
				return false;

			// Letters after '&' up to the next ';' are skipped. "&nbsp;12" gives false and
			// "&nbsp;a" gives true. "& b" gives false, because a lone '&' hides the rest of the
			// string.
			bool bInEntity = false;
			foreach (char ch in s)
				{
				if (!bInEntity && char.IsLetter(ch))
					return true;
				switch (ch)
					{
					case '&':
						bInEntity = true;
						break;
					case ';':
						bInEntity = false;
						break;
					}
				}
			return false;
			}

		/// <returns>true iff this document is HTML</returns>
		public bool			IsHTML
			{
			get { return Doctype == EDoctype.HTML; }
			}

		/// <summary>
		/// Tells the parser how to treat XHTML conformance rules
		/// </summary>
		public bool			Relaxed
			{
			get { return bRelaxed; }
			set { bRelaxed = value; }
			}

		/// <returns>true iff we are parsing HTML or relaxed XML</returns>
		public bool EndTagOptional
			{
			get { return IsHTML || Relaxed; }
			}

		/// <returns>XHTML flavor</returns>
		public EDoctype		Doctype
			{
			get { return edoctype; }
			protected set { edoctype = value; }
			}

		/// <returns>XHTML version string</returns>
		public string		DoctypeVersion
			{
			get { return sDoctypeVersion; }
			protected set { sDoctypeVersion = value; }
			}

		/// <returns>XHTML qualifier</returns>
		public string		DoctypeQualifier
			{
			get { return sDoctypeQualifier; }
			protected set { sDoctypeQualifier = value; }
			}

		/// <returns>XHTML language</returns>
		public string		DoctypeLanguage
			{
			get { return sDoctypeLanguage; }
			protected set { sDoctypeLanguage = value; }
			}

		/// <returns>XHTML URI</returns>
		public string		DoctypeUri
			{
			get { return sDoctypeUri; }
			protected set { sDoctypeUri = value; }
			}

		/// <returns>DOCTYPE node, if found</returns>
		public XDoctypeNode	DoctypeNode
			{
			get { return xndDocType; }
			}

		/// <returns>line within document where parser is operating</returns>
		public int LineCount
			{
			get { return cLine; }
			}

		/// <returns>character offset on line within document where parser is operating</returns>
		public int CharCount
			{
			get { return cChar; }
			}

		/// <summary>
		/// Gets or sets a value indicating whether pure whitespace text nodes are traced
		/// </summary>
		public bool TraceWhitespace
			{
			get { return bTraceWhitespace; }
			set { bTraceWhitespace = value; }
			}

		/// <summary>
		/// Returns concatenated text conveyed in any literal (XText) nodes, string.empty 
		/// if there are no literal nodes.
		/// </summary>
		/// <returns>string concatenating together all text nodes (recursively)</returns>
		public string InnerText()
			{
			return xnAnchor.InnerText();
			}

		/// <summary>
		/// Compares two tags.  This routine recognizes that case may not be enforced.
		/// </summary>
		/// <param name="sTag1">tag name</param>
		/// <param name="sTag2">tag name</param>
		/// <returns>true iff they match</returns>
		public bool CompareTags(string sTag1, string sTag2)
			{
			// The bool overload compares with the current culture. Case is ignored in HTML or
			// relaxed mode; otherwise the comparison is case-sensitive.
			return string.Compare(sTag1, sTag2, IsHTML || Relaxed) == 0;
			}

		/// <summary>
		/// Saves taginfo overrides.  The client may augment the behavior of the standard tags.
		/// </summary>
		public void AddTagInfo(XTagInfo xti)
			{
			string sKey = xti.Key;
			// Duplicates throw. An AugmentTagInfo override that calls the base cannot re-register
			// a standard tag, and a tag already looked up through GetTagInfo cannot be added
			// afterwards.
			if (dictTagInfo.ContainsKey(sKey))
				throw new XHTMLParserException(null, "internal error: tag info duplicated");
			dictTagInfo[sKey] = xti;
			}

		/// <summary>
		/// Retrieves known information about a tag name.
		/// </summary>
		/// <param name="sTag">The name of the tag</param>
		/// <returns>Returns any overriding taginfo supplied by the client.  If none was found or if no override was provided, a default value will be returned.  This function never fails nor returns null</returns>
		public XTagInfo GetTagInfo(string sTag)
			{
			string sKey = XTagInfo.MakeKey(sTag);
			XTagInfo xti = null;
			// A miss registers a default entry, so the dictionary grows by one per distinct
			// unknown tag, and repeated lookups return the same instance.
			if (!dictTagInfo.TryGetValue(sKey, out xti))
				{
				xti = new XTagInfo(sTag, XTagInfo.EInfo.None);
				AddTagInfo(xti);
				}
			return xti;
			}

		/// <summary>
		/// Retrieves the next character from the XHTML source
		/// </summary>
		/// <returns>negative value or null indicates EOF</returns>
		public virtual int GetNextChar()
			{
			// Put-back chars come back last-in first-out and are not counted again, since they
			// were counted when first read.
			if (stkParse.Count > 0)
				return stkParse.Pop();

			int	ich = GetNextCharBase();
			// Counts are zero-based. LF starts a new line, CR counts as a column character, and
			// EOF is not counted.
			if (ich == '\n')
				{ cLine++; cChar = 0; }
			else if (ich >= 0)
				cChar++;
			return ich;
			}

		/// <summary>
		/// Puts back a character just read
		/// </summary>
		/// <param name="ich">previously scanned character</param>
		public virtual void PutBackChar(int ich)
			{
			// To restore several chars in reading order, put them back in reverse.
			stkParse.Push(ich);
			}

		/// <summary>
		/// Prepares for a new parse operation
		/// </summary>
		public virtual void InitParse()
			{
			cLine = cChar = 0;
			stkParse.Clear();
			}

		/// <summary>
		/// Flushes parse state
		/// </summary>
		public virtual void EndParse()
			{
			stkParse.Clear();
			}

		/// <returns>next available character on the line</returns>
		public int NextNonWhiteSpace()
			{
			// The loop ends on the first value XTokens does not class as whitespace, which may be
			// the EOF value.
			int ich = -1;
			do
				ich = GetNextChar();
			while (XTokens.Token(ich) == XTokens.EToken.WhiteSpace);
			return ich;
			}

		/// <summary>
		/// Element constructor
		/// </summary>
		protected XNode MakeComment(XNode xndParent)
			{ return new XComment(this, xndParent, null); }
		/// <summary>
		/// Element constructor
		/// </summary>
		protected XNode MakeScript(XNode xndParent)
			{ return new XScript(this, xndParent); }
		/// <summary>
		/// Element constructor
		/// </summary>
		protected XNode MakeStyle(XNode xndParent)
			{ return new XStyle(this, xndParent); }
		/// <summary>
		/// Element constructor
		/// </summary>
		protected XNode MakeDoctype(XNode xndParent)
			{ return new XDoctypeNode(this, xndParent); }

		/// <summary>
		/// This member function is an override point where the client can add specific
		/// handling directives for custom HTML/XHTML elements.
		/// </summary>
		protected virtual void AugmentTagInfo()
			{
			// Each key may be added only once. Adding another entry for any of these keys throws.
			AddTagInfo(new XTagInfo(XComment.TagComment,	XTagInfo.EInfo.None,			new MakeNodeDelegate(MakeComment)));
			AddTagInfo(new XTagInfo(XScript.TagScript,		XTagInfo.EInfo.None,			new MakeNodeDelegate(MakeScript)));
			AddTagInfo(new XTagInfo(XStyle.TagStyle,		XTagInfo.EInfo.None,			new MakeNodeDelegate(MakeStyle)));
			AddTagInfo(new XTagInfo(XDoctypeNode.TagDoctype,XTagInfo.EInfo.SelfClosing | XTagInfo.EInfo.NeverClosing | XTagInfo.EInfo.Doctype, new MakeNodeDelegate(MakeDoctype)));
			
			AddTagInfo(new XTagInfo("html",					XTagInfo.EInfo.HTML));
			AddTagInfo(new XTagInfo("?xml",					XTagInfo.EInfo.XML));
			AddTagInfo(new XTagInfo("%@",					XTagInfo.EInfo.ASPCommand));
			AddTagInfo(new XTagInfo("%=",					XTagInfo.EInfo.ASPCommand | XTagInfo.EInfo.ASPCode));
			AddTagInfo(new XTagInfo("link",					XTagInfo.EInfo.SelfClosing));
			AddTagInfo(new XTagInfo("meta",					XTagInfo.EInfo.SelfClosing));
			AddTagInfo(new XTagInfo("br",					XTagInfo.EInfo.SelfClosing));
			AddTagInfo(new XTagInfo("hr",					XTagInfo.EInfo.SelfClosing));
			AddTagInfo(new XTagInfo("img",					XTagInfo.EInfo.SelfClosing));
			AddTagInfo(new XTagInfo("input",				XTagInfo.EInfo.SelfClosing));
			}

		internal XNode CreateDefaultNode(XNode xndParent)
			{
			return new XNode(this, xndParent);
			}

		protected XASPNode MakeAspNode(XNode xndParent)
			{
			return new XASPNode(this, xndParent);
			}

		protected XXMLNode MakeXmlNode(XNode xndParent)
			{
			return new XXMLNode(this, xndParent);
			}

		internal XText MakeTextNode(XNode xndParent, string s)
			{
			return new XText(this, xndParent, s);
			}

		internal virtual XNode CreateNode(XNode xndParent, string sTag)
			{
			MakeNodeDelegate maker = null;

			// sTag must be non-empty. The ASP and XML prefix chars win over any tag-info maker for
			// the same name.
			if (sTag[0] == XASPNode.TagClosureChar)
				maker = new MakeNodeDelegate(MakeAspNode);
			else if (sTag[0] == XXMLNode.TagClosureChar)
				maker = new MakeNodeDelegate(MakeXmlNode);
			if (maker == null)
				maker = GetTagInfo(sTag).Maker; // non-standard node type per client override
			if (maker == null)
				maker = new MakeNodeDelegate(CreateDefaultNode); // default is the preferred node type

			XNode xnd = maker(xndParent);
			// Tag is set after construction, so node constructors cannot rely on it.
			xnd.Tag = sTag;
			return xnd;
			}

		/// <summary>
		/// Parses the current source
		/// </summary>
		public virtual void Parse()
			{
			// Line and column restart at zero on every parse.
			InitParse();
			try
				{
				xnAnchor.ParseChildren();
				// SetClosed runs only when parsing the children did not throw.
				xnAnchor.SetClosed();
				}
			finally
				{
				// Put-back chars are cleared even on failure, so a later Parse never sees
				// leftovers.
				EndParse();
				}
			}

		/// <returns>the anchor node for the node tree of this document</returns>
		public XNodeAnchor Anchor
			{
			get { return xnAnchor; }
			}

		/// <summary>
		/// This member function is an override point used to track parse events.  They may be useful in debugging.
		/// </summary>
		/// <param name="xnd">The current node under the parser's focus</param>
		/// <param name="cIndent">Suggested indentation level for display</param>
		/// <param name="sMsg">Describes the event</param>
		/// <param name="sText">Textual context for the event</param>
		public virtual void Trace(XNode xnd, int cIndent, string sMsg, string sText)
			{
			}

		/// <summary>
		/// This member function provides a client override point for specific node validation.
		/// </summary>
		/// <param name="xnd">the node under examination</param>
		protected virtual void Validate(XNode xnd)
			{
			if (ValidateNodeEvent == null)
				return;

			// Handlers run one at a time in subscription order, and one that throws stops the
			// rest. The list is taken once, so a handler subscribed during validation is not
			// called for this node.
			var delList = ValidateNodeEvent.GetInvocationList();
			foreach (var v in delList)
				{
				var ev = (ValidateNode) v;
				ev.Invoke(xnd);
				}
			}

		internal virtual void DoctypeNotify(XDoctypeNode xnd)
			{
			// Every Doctype property is overwritten from the node, null values included.
			xndDocType = xnd;
			Doctype = xnd.DocType;
			DoctypeVersion = xnd.Version;
			DoctypeQualifier = xnd.Qualifier;
			DoctypeLanguage = xnd.Language;
			DoctypeUri = xnd.Uri;
			}

		/// <summary>
		/// Function to deliver the tags, with line and character, from a node up to the document anchor.
		/// </summary>
		/// <param name="xnd">The node where the trace starts</param>
		/// <returns>The formatted tag, line and character references</returns>
		public string TagStackTrace(XNode xnd)
			{ 
			var sbld = new StringBuilder();
			while (xnd != null)
				{
				// Output runs from the node up to the anchor with zero-based positions, for
				// example "td (11:4);tr (10:2);".
				sbld.AppendFormat("{0} ({1}:{2});", xnd.Tag, xnd.LineNumber, xnd.CharCount);
				xnd = xnd.Parent;
				}
			return sbld.ToString();
			}

		/// <summary>
		/// Interface for external callers to retrieve a collection of nodes matching a certain tag name
		/// </summary>
		/// <param name="sTag">The tag name</param>
		/// <returns>The list of nodes matching the tag name</returns>
		public XNodeList CollectByTag(string sTag)
			{
			return Anchor.CollectByTag(sTag);
			}

		/// <summary>
		/// Utility function to calculate the number of nodes in an XHTML/XML document which match a given tag name
		/// </summary>
		/// <param name="sTag">Node tag name</param>
		/// <returns>Count of nodes matching the given tag name</returns>
		public int CountByTag(string sTag)
			{
			XNodeList lstnd = CollectByTag(sTag);
			return lstnd.Count;
			}

		#region interogative members for enumerators
		//----------------------------------------------------------------------
		//				   BEGIN ENUMERATION MEMBERS
		//----------------------------------------------------------------------

		/// <summary>
		/// Necessary for IEnumerable interface
		/// </summary>
		IEnumerator<XNode> IEnumerable<XNode>.GetEnumerator()
		{
			return new FlatEnumerator(this);
		}

		/// <summary>
		/// Necessary for IEnumerable interface
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<XNode>)this).GetEnumerator();
		}

		//----------------------------------------------------------------------
		//				   END ENUMERATION MEMBERS
		//----------------------------------------------------------------------
		#endregion

		#region Members
		protected XNodeAnchor xnAnchor;
		protected int cLine, cChar;
		protected EDoctype edoctype;
		protected string sDoctypeVersion, sDoctypeQualifier, sDoctypeLanguage, sDoctypeUri;
		protected bool bTraceWhitespace;
		protected XDoctypeNode xndDocType;
		protected bool bRelaxed;
		protected Stack<int> stkParse = new Stack<int>();
		protected Dictionary<string, XTagInfo> dictTagInfo = new Dictionary<string, XTagInfo>();
		#endregion
		}
}
