using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Base class for all XHTML/XML nodes
	/// </summary>
	public class XNode
		{
		/// <summary>
		/// Default node
		/// </summary>
		/// <param name="xnParent"></param>
		public XNode(XHTMLParser xParser, XNode xnParent)
			{
			// Depth is the parent's depth plus one. Line and char record the parser position at
			// construction, which for a child is after its tag name.
			if (xParser == null || xnParent == null)
				throw new XHTMLParserException(this, "XNode constructor: args may not be null");

			this.xnParent = xnParent;
			this.xParser = xParser;
			this.cDepth = xnParent.cDepth + 1;
			this.cLine = xParser.LineCount;
			this.cChar = xParser.CharCount;
			}

		/// <summary>
		/// special XNode ctor for anchor node
		/// </summary>
		protected XNode(XHTMLParser xParser)
			{
			// The anchor keeps a null parent and depth 0.
			if (xParser == null)
				throw new XHTMLParserException(this, "XNode constructor: arg may not be null");
			this.xParser = xParser;
			}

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
			get { return chClosure; }
			}

		/// <returns>The current value of the tag closure char for this node type</returns>
		public virtual char ClosureChar
			{
			get { return TagClosureChar; }
			}

		/// <summary>
		/// Bitmask describing kinds of term characters
		/// </summary>
		[Flags]
		public enum ETerm
			{
			Closure				= 0x01,
			TagClose			= 0x02,
			}

		/// <summary>
		/// Determines if the given character is a terminator of one of the indicated types
		/// </summary>
		/// <param name="ich">the char under examination</param>
		/// <param name="et">mask of terminator types to check</param>
		/// <returns>Returns true iff ich is of the type indicated for the current node type</returns>
		/// <remarks>This routine is a shorthand for multiple calls to Terminator(ch, et) where "or" is implied</remarks>
		public bool Terminator(int ich, ETerm et)
			{
			return Terminator((char) ich, et);
			}

		/// <summary>
		/// Determines if the given character is a terminator of one of the indicated types
		/// </summary>
		/// <param name="ch">the char under examination</param>
		/// <param name="et">mask of terminator types to check</param>
		/// <returns>Returns true iff ch is of the type indicated for the current node type</returns>
		/// <remarks>This routine is a shorthand for multiple calls to Terminator(ch, et) where "or" is implied</remarks>
		public bool Terminator(char ch, ETerm et)
			{
			// ClosureChar is virtual, so Closure depends on the node type, while TagClose is
			// always '>'.
			if ((et & ETerm.Closure) != 0 && ch == ClosureChar)
				return true;
			if ((et & ETerm.TagClose) != 0 && ch == '>')
				return true;
			return false;
			}

		/// <returns>true iff this node is an anchor for the XHTML document</returns>
		public bool IsAnchor
			{
			get { return xnParent == null; }
			}

		/// <returns>Tree depth of this node.  Anchor node has depth 0</returns>
		public int Depth
			{
			get { return cDepth; }
			}

		/// <returns>Canonical name of this node type</returns>
		public string Tag
			{
			get { return sTag; }
			// Setting Tag also refreshes the tag info, and Parse throws if that is null.
			set { sTag = value; xti = Parser.GetTagInfo(sTag); }
			}

		/// <summary>
		/// Helper to compare a string to the canonical tag name for this node
		/// </summary>
		/// <param name="sTag">tag name</param>
		/// <returns>true iff tag names match; case sensitive if XML or neither XHTML nor Forgiving</returns>
		public bool CompareTags(string sTag)
			{
			return Parser.CompareTags(Tag, sTag);
			}

		/// <returns>Line number in original source where this node was identified</returns>
		public int LineNumber
			{
			get { return cLine; }
			}

		/// <returns>Character offset in line where this node was identified</returns>
		public int CharCount
			{
			get { return cChar; }
			}

		/// <returns>The parent node for this one.  Null iff this is the document anchor</returns>
		public XNode Parent
			{
			get { return xnParent; }
			}

		/// <returns>The tree of this node.  Never null</returns>
		public XHTMLParser Parser
			{
			get { return xParser; }
			}

		/// <returns>The list of children nodes.  There may be none</returns>
		public XNodeList Children
			{
			get { return lstChild; }
			}

		/// <returns>The list of attributes for this node.  There may be none</returns>
		public XPairList Attributes
			{
			set { lstAttr = value; }
			get { return lstAttr; }
			}

		/// <param name="sAttr">attribute name sought</param>
		/// <returns>the attribute with the specified name, or null</returns>
		public XPair FindAttribute(string sAttr)
			{
			// Returns the first attribute whose name matches case-insensitively.
			return Attributes.Find(p => string.Compare(sAttr, p.Attribute, true) == 0);
			}

		/// <returns>true iff this node is closed</returns>
		internal bool Closed
			{ get { return bClosed; } }

		/// <returns>true iff this node has encountered an </tag> specifier</returns>
		internal bool EndTagFound
			{ get { return bEndTagFound; } }

		/// <summary>
		/// Marks this node closed, and if current node is HTML closing anything open in a child
		/// </summary>
		internal void SetClosed()
			{
			SetClosed(false);
			}

		/// <summary>
		/// Marks this node closed, and if current node is HTML closing anything open in a child
		/// </summary>
		/// <param name="bForced">true iff forcing the node closed like a synthetic </tag></param>
		internal void SetClosed(bool bForced)
			{
			// Closing is idempotent, and the early return keeps the recursive close below from
			// revisiting a node.
			if (bClosed) return;
			bClosed = true;
			if (bForced)
				{
				// Forced closing is allowed only when the parser allows optional end tags, and it
				// marks the node Dangling.
				if (!Parser.EndTagOptional)
					throw new XHTMLParserException(this, "forcing tags closed in non-HTML or unrelaxed document");
				Dangling = true;
				Parser.Trace(this, 0, "dynamically closing", Tag);
				}

			var lstOpen = Children.Map(TestOpen);
			if (lstOpen.Count > 0)
				{
				// Open children are moved, in order, to directly follow this node. If this node is
				// at index 2, two open children land at 3 and 4. Only each moved node's own depth
				// is changed.
				int iInsert = Parent.Children.IndexOf(this);
				foreach (var xnd in lstOpen)
					{
					if (!Parser.EndTagOptional)
						throw new XHTMLParserException(this, "unclosed child tags found during XHTML parse");
					if (bForced && Children.Remove(xnd)) // if it was deleted (aside, this shouldn't happen)
						{
						xnd.xnParent = Parent;
						Parent.Children.Insert(++iInsert, xnd); // HTML make child a sibling
						xnd.cDepth = Depth;
						}
					// Each open child is forced closed, which in turn handles that child's own
					// open children.
					xnd.SetClosed(true);
					}
				}
			}

		/// <param name="xnd">node to examine</param>
		/// <returns>true iff not closed</returns>
		public static bool TestOpen(XNode xnd)
			{
			return !xnd.Closed;
			}

		/// <summary>
		/// Test and set, this node is dangling
		/// </summary>
		public bool	Dangling
			{
			set { bDangling = value; }
			get { return bDangling; }
			}

		/// <returns>available taginfo override.  will never return null.</returns>
		public XTagInfo TagInfo()
			{
			return xti;
			}

		/// <summary>
		/// Parses a child, and assumes that the parser is pointed at the TagOpen char
		/// </summary>
		protected virtual void ParseChild()
			{
			var ich = Parser.GetNextChar();
			var etk = XTokens.Token(ich);
			if (XTokens.EToken.EOF == etk)
				throw new XHTMLParserException(this, "unexpected EOF in child node parsing");
			else if (XTokens.EToken.TagOpen != etk)
				throw new XHTMLParserException(this, "unexpected non-tag");

			// obtain tag and construct node of the specific type indicated by the tag
			var sTag = ParseTag();
			if (sTag.Length < 1)
				throw new XHTMLParserException(this, "Invalid tag open syntax");

			XNode xnd = CreateChildNode(sTag);
			// The child joins Children before its own Parse, because SetClosed looks the node up
			// in Parent.Children when it moves open descendants.
			Children.Add(xnd);
			xnd.Parse(); // specialized semantics for this node
			Parser.Validate(xnd);
			}

		/// <summary>
		/// Parses the child nodes lying between the opening and closing tags of this node.
		/// </summary>
		internal virtual void ParseChildren()
			{
			var xsText = new XString();
			while (true)
				{
				var ich = Parser.GetNextChar();
				var etk = XTokens.Token(ich);
				if (XTokens.EToken.EOF == etk)
					break;
				if (XTokens.EToken.TagOpen == etk)
					{
					// This looks ahead for the closure mark after '<'. Both chars are pushed back
					// last-in-first-out, so '<' is read first again. Whitespace skipped between
					// them is not restored.
					int ichNext = Parser.NextNonWhiteSpace(); // non-whitespace following tag open
					etk = XTokens.Token(ichNext);
					bool bNextClose = XTokens.EToken.ClosureMark == etk;
					Parser.PutBackChar(ichNext); // regurgitate the non-whitespace char
					Parser.PutBackChar(ich); // regurgitate the tag open char
					if (bNextClose) // examine character following opening-tag char
						{
						// True means this node or an ancestor has ended. False means a bogus end
						// tag was discarded and its trailing text went into xsText.
						if (ParseEndTag(xsText)) // parse and test for possible break
							break;
						}
					else
						{
						// Pending text is flushed first so the children keep source order.
						AddChildTextNodeIf(xsText);
						ParseChild();
						}

					// A descendant's end-tag handling can close this node through an ancestor, so
					// the scan stops here.
					if (Closed)
						break;
					}
				else
					{
					char ch = (char) ich;
					xsText.Append(ch);
					}
				}
			AddChildTextNodeIf(xsText);
			}

		/// <summary>
		/// Default node type
		/// </summary>
		public virtual void Parse()
			{
			Parser.Trace(this, 0, "Begin", Tag);

			if (xti == null)
				throw new XHTMLParserException(this, "missing taginfo in tag node");

			ParseAttributes();
			var ich = Parser.NextNonWhiteSpace();
			var etk = XTokens.Token(ich);
			// After the attributes, '>' opens content and a closure char must be followed by '>'.
			// In relaxed mode, '<' acts as an implied '>', and the '<' is left for the content
			// scan.
			switch (etk)
				{
				case XTokens.EToken.TagOpen:
					// some common HTML forms have <tag attr=1 att2=2 <tag2>
					if (!Parser.Relaxed) // test here to favor XHTML requirements
						throw new XHTMLParserException(this, "unexpected tag termination (1) (not relaxed)");
					Parser.PutBackChar(ich);
					etk = XTokens.EToken.TagClose;
					ich = XTokens.GetChar(etk);
					goto case XTokens.EToken.TagClose;

				default:
					char ch = (char) ich;
					if (ch == ClosureChar)
						{
						etk = XTokens.EToken.ClosureMark;
						goto case XTokens.EToken.TagClose;
						}
					throw new XHTMLParserException(this, "unexpected tag termination (2)");

				case XTokens.EToken.TagClose:
				case XTokens.EToken.ClosureMark:
					// A non-self-closing tag written with the closure char gets no children. A
					// self-closing tag never reads content or an end tag.
					if ((xti.Info & XTagInfo.EInfo.SelfClosing) == 0)
						{
						if (etk == XTokens.EToken.TagClose)
							ParseChildren();
						else
							{
							ich = Parser.NextNonWhiteSpace();
							etk = XTokens.Token(ich);
							if (etk != XTokens.EToken.TagClose)
								throw new XHTMLParserException(this, "unexpected tag termination (2)");
							}
						}
					else if (etk != XTokens.EToken.TagClose)
						{
						ich = Parser.NextNonWhiteSpace();
						etk = XTokens.Token(ich);
						if (etk != XTokens.EToken.TagClose)
							throw new XHTMLParserException(this, "unexpected tag termination (3)");
						}

					// Closing here also handles any child still open when the content scan ended.
					SetClosed();
					Parser.Trace(this, 0, "End", Tag);
					return;
				}
			}

		/// <summary>
		/// Parses an opening tag name (which is after the opener <)
		/// </summary>
		/// <returns>Vanilla tag name in returned XString object</returns>
		protected virtual string ParseTag()
			{
			var ehld = new EntityHolder(EEntityRole.TagName);
			ParseEntity(ehld);
			if (ehld.ich < 0)
				throw new XHTMLParserException(this, "EOF in opening tag syntax");
			if (ehld.bQuoted)
				throw new XHTMLParserException(this, "Quoted string in opening tag syntax");
			string s = ehld.xs;

			// This weird logic accomplishes graceful parsing of truncated XHTML-like sequences seen in some VS designers.
			if (s.Length > 0 && s[0] == XTokens.GetChar(XTokens.EToken.ASPMark) && ehld.etk == XTokens.EToken.RHSMark && s.Length == 1)
				{ // get past the em-embedded invalid ASP code sequence if possible (some designer engines spit out shabby XHTML)
				// A tag name that is exactly one ASPMark char, stopped by RHSMark, gets that
				// RHSMark appended and consumed.
				ehld.xs.Append(XTokens.GetChar(XTokens.EToken.RHSMark));
				Parser.GetNextChar();
				s = ehld.xs;
				}

			return s;
			}

		/// <summary>
		/// Base (preferred) scanning of a pure identifier terminated by a delimiter on any known node type
		/// </summary>
		protected virtual void ParseEntity(EntityHolder ehld)
			{
			ehld.Reset();
			ehld.ich = Parser.NextNonWhiteSpace();

			bool bAppend = true, bPutBack = true;
			int ichCommentIndex = 0, cchComment = XComment.TagComment.Length;

			for (;;)
				{
				bAppend = true;
				ehld.etk = XTokens.Token(ehld.ich);

				if (ehld.etk == XTokens.EToken.EOF)
					break;

				// This logic is all related to allowing a tag closure mark in a possibly unquoted attribute
				// whose value recieves special parsing.  Also, the tag closure mark is trimmed off the
				// value of any unquoted attribute when unquoted.  It should not be needed, per XHTML rules,
				// but some HTML designer engines seen to be doing this in ASP code, for example.  The compromise
				// is sensible, namely since unquoted values are inappropriate in XHTML, we assume
				// that the slash means close tag.
				if (XTokens.EToken.QuoteMark == ehld.etk)
					{
					// A quote ends a quoted entity only if it is the same char that opened it. For
					// attribute values, it must also be followed by '>', a closure mark,
					// whitespace, EOF or ClosureChar. Otherwise the quote is kept in the value, so
					// "a"b" keeps scanning.
					if (ehld.bQuoted) // terminate entity
						{
						if (ehld.ich == ehld.ichQuote)
							{
							var bTerminate = true;
							if (ehld.eRole == EEntityRole.AttrValue) // handle XHTML/XML weirdness
								{
								int ich = Parser.GetNextChar();
								var etk = XTokens.Token(ich);
								switch (etk)
									{
									case XTokens.EToken.TagClose:
									case XTokens.EToken.ClosureMark:
									case XTokens.EToken.WhiteSpace:
									case XTokens.EToken.EOF:
										break;
									case XTokens.EToken.Bang: // for <![CDATA[ ... ]]>
									default:
										bTerminate = ich == ClosureChar;
										break;
									}
								Parser.PutBackChar(ich);
								}
							if (bTerminate)
								{
								bPutBack = false;
								break;
								}
							}
						}
					// A quote as the first char opens quoting and is not stored.
					if (ehld.xs.Text.Length == 0)
						{
						ehld.bQuoted = true;
						ehld.ichQuote = ehld.ich;
						bAppend = false; // don't include this quote char in the results
						}
					}

				if (!ehld.bQuoted)
					{
					// Unquoted attribute values end only at whitespace or '>', so a closure char
					// stays inside the value. Other roles end at the first non-name token.
					if (ehld.eRole == EEntityRole.AttrValue)
						{
						// handles terminating whitespace
						if (ehld.etk == XTokens.EToken.WhiteSpace)
							break;

						// Handles all possible terminator characters in an unquoted attribute value.
						// The special handling of the closure (slash) character above is needed to support
						// the <% code %> tag terminator, which also supports unquoted attributes.
						if (ehld.etk == XTokens.EToken.TagClose)
							break;
						}
					else if (!XTokens.IsNameToken(ehld.etk))
						break;
					}

				var ch = (char) ehld.ich;

				if (bAppend)
					ehld.xs.Append(ch);

				// This logic is special handling for one corner case: the sequence "<!---->" which is properly scanned
				// as an XComment node by accumulating all sorts of bizarre looking characters, but which XTokens.Token
				// scans as an opening tag node, i.e. TagOpen, Bang, DoubleMinus, TagClose.  There is no sensible way to
				// distinguish an XComment node from some runt XNode unless we know at least a priori that we are scanning the
				// opening of a tag name.
				if (EEntityRole.TagName == ehld.eRole && ehld.xs.Text.Length <= cchComment)
					{
					// While a tag name is read, chars matching XComment.TagComment are counted.
					// Once all of it has matched, scanning stops without a put-back, so the
					// comment body starts at the next char.
					if (ch == XComment.TagComment[ichCommentIndex])
						{
						if (++ichCommentIndex == cchComment)
							{
							bPutBack = false;
							break;
							}
						}
					}

				ehld.ich = Parser.GetNextChar();
				}
				
			// The terminator is left unread for the caller. The exceptions are a closing quote and
			// a completed comment opener, which are consumed.
			if (bPutBack)
				Parser.PutBackChar(ehld.ich);
			}

		/// <summary>
		/// Parses out such a likely termination shuffle: </tag ...>moo goo gai pan
		/// <para>returns true and doesn't put anything back iff the terminator if the terminator is an
		/// unclosed parent tag.</para>
		/// </summary>
		/// <returns>an internal flag indicating whether the search has been abandoned due to a legueing of unclosed tags in HTML</returns>
		protected virtual bool ParseEndTag(XString xs)
			{
			XString xsExtract = ExtractEndTag();
			if (null == xsExtract)
				return false;
			string sExtract = xsExtract;

			// A match only records the end tag; Parse marks the node closed after ParseChildren
			// returns. In relaxed HTML, an end tag naming an ancestor closes that ancestor
			// instead. Its SetClosed forces this node closed and Dangling, which ends
			// ParseChildren.
			if (Parser.CompareTags(Tag, sExtract))
				{
				bEndTagFound = true;
				return true;
				}
			else if (!Parser.EndTagOptional)
				{
				string msg = string.Format("unmatched end tag '{0}': expecting '{1}'", sExtract, Tag);
				throw new XHTMLParserException(this, msg);
				}
			else if (ParseHTMLEndTag(sExtract))
				return true;
			else
				{
				Parser.Trace(this, 0, "Discarding bogus end tag", sExtract);
				// read through the remainder, because we still have to parse off the next legitimate tag
				while (true)
					{
					// After a bogus end tag, the text up to the next '<' or EOF joins the caller's
					// pending text, and that '<' is pushed back.
					int ich = Parser.GetNextChar();
					var etk = XTokens.Token(ich);
					if (XTokens.EToken.EOF == etk || (XTokens.EToken.TagOpen == etk))
						{
						Parser.PutBackChar(ich);
						return false;
						}
					xs.Append((char) ich);
					}
				}
			}

		/// <summary>
		/// Scans a closing tag of the form &lt;/tag&gt;
		/// </summary>
		/// <returns>if successful, builder has tag text extracted</returns>
		protected XString ExtractEndTag()
			{
			var ehld = new EntityHolder();

			// parse close tag
			ehld.ich = Parser.GetNextChar();
			ehld.etk = XTokens.Token(ehld.ich);
			// At EOF in HTML, the nearest ancestor with this node's tag is closed and null is
			// returned, so ParseEndTag returns false.
			if (ehld.etk != XTokens.EToken.TagOpen)
				if (XTokens.EToken.EOF != ehld.etk || !Parser.IsHTML) // relaxed HTML
					throw new XHTMLParserException(this, "unexpected end tag syntax");
				else if (ParseHTMLEndTag(Tag)) // close parents early
					return null;
				else
					throw new XHTMLParserException(this, "unexpected end tag syntax at EOF");
			
			ehld.ich = Parser.NextNonWhiteSpace();
			ehld.etk = XTokens.Token(ehld.ich);
			if (ehld.etk != XTokens.EToken.ClosureMark)
				throw new XHTMLParserException(this, "unexpected end tag syntax (2)");

			ehld.Reset(EEntityRole.TagName);
			ParseEntity(ehld);
			if (ehld.ich < 0)
				throw new XHTMLParserException(this, "EOF in closing tag syntax");
			if (ehld.bQuoted)
				throw new XHTMLParserException(this, "Quoted string in closing tag syntax");

			ehld.ich = Parser.NextNonWhiteSpace();
			ehld.etk = XTokens.Token(ehld.ich);
			if (ehld.etk != XTokens.EToken.TagClose)
				throw new XHTMLParserException(this, "missing tag mark");

			return ehld.xs;
			}

		/// <summary>
		/// Parses potential missing closing syntax in an HTML file
		/// </summary>
		/// <param name="sTagEnd">The purported closing tag name</param>
		/// <returns>true iff a matching parent tag was found</returns>
		protected bool ParseHTMLEndTag(string sTagEnd)
			{
			bool bMissingTag = false;
			var xnd = this;
			// The search starts at the parent, never this node, and the nearest matching ancestor
			// wins.
			while ((xnd = xnd.Parent) != null)
				{
				string sTag = xnd.Tag; // parent tag
				if (Parser.CompareTags(sTagEnd, sTag))
					{
					bMissingTag = true;
					break;
					}
				}
			if (bMissingTag) // close every open tag up to parent
				{
				xnd.bEndTagFound = true;
				xnd.SetClosed();
				}

			return bMissingTag;
			}

		/// <summary>
		/// Cheesey parsing routine to detect a termination string such as </script>, and return the interim 
		/// results
		/// </summary>
		/// <param name="sTerm">always a string like </script>, checks for <, then /, then script (say)</param>
		/// <param name="bIgnoreCase">true iff the comparison should be performed non-case sensitive</param>
		/// <returns>xs</returns>
		protected string ParseCodeString(string sTerm, bool bIgnoreCase)
			{
			if (sTerm == null || sTerm.Length == 0)
				throw new XHTMLParserException(this, "internal error: invalid string search term");

			var xsResult = new XString();
            var frcgz = new ForwardRecognizer(sTerm, bIgnoreCase);
			char ch = '\0';
			while (true)
				{
				int ich = Parser.GetNextChar();
				// A zero char is treated like EOF here.
				if (ich <= 0)
					throw new XHTMLParserException(this, "EOF in script string");
				ch = (char) ich;
				xsResult.Append(ch, true);

				if (frcgz.Next(ch))
					break;
				}

			// repair input from undesired terminator match
			int i = sTerm.Length;
			// The terminator is pushed back in reverse so it is read next in order. With
			// bIgnoreCase, the pushed chars use sTerm's casing, not the source's. For example,
			// "x=1;</script>" returns "x=1;" and leaves "</script>" to be read.
			while (--i >= 0)
				Parser.PutBackChar(sTerm[i]);

			// now extract the pieces, dropping the terminator
			string s = xsResult;
			// This assumes the accumulated text ends with exactly sTerm.Length terminator chars.
			return s.Substring(0, s.Length - sTerm.Length);
			}

		/// <summary>
		/// Parses the sequence of name=value blank delimited sequences
		/// </summary>
		protected virtual void ParseAttributes()
			{
			bool bClosure = false;
			while (true)
				{
				int ich = Parser.NextNonWhiteSpace();
				var etk = XTokens.Token(ich);
				// '>' and EOF are left unread for Parse.
				if (XTokens.EToken.EOF == etk || (XTokens.EToken.TagClose == etk))
					{
					Parser.PutBackChar(ich);
					break;
					}

				// Closure chars are noted, not stored. After the loop, one is pushed back however
				// many were seen, so Parse takes its ClosureChar path.
				if (Terminator(ich, ETerm.Closure))
					bClosure = true;
				else
					{
					Parser.PutBackChar(ich);

					string sAttrName = null, sValue = null;
					var bSawEquals = ParseAttrName(out sAttrName); // advances past any rhs special characters
					// An empty name ends the attribute list.
					if (sAttrName.Length == 0)
						break;

					XPair.EQuote eqStyle = XPair.EQuote.Unquoted;
					// Without '=', the pair has a null value and the Unquoted style.
					if (bSawEquals)
						{ // parse the value of rhs
						var ehld = new EntityHolder(EEntityRole.AttrValue);
						ParseEntity(ehld);
						if (XTokens.EToken.EOF == ehld.etk)
							throw new XHTMLParserException(this, "EOF in quoted attribute value");
						sValue = ehld.xs;
						eqStyle = ehld.QuoteType;
						}
					var xp = MakeAttrPair(sAttrName, sValue, eqStyle);
					Attributes.Add(xp);
					Parser.Trace(this, 1, "Attribute", xp.ToString());
					}
				}

			// this little bit is needed because the advance over the closure char must be known
			// by the caller in the general case, and this adds to the confusion.  Yes, it's hacky.
			if (bClosure)
				Parser.PutBackChar(ClosureChar);
			}

		/// <summary>
		/// Parses the next available name in an attribute list
		/// </summary>
		/// <param name="sName">The scanned frame whenver the return value is true, else null</param>
		/// <returns>true iff the scan advanced far enough to touch an rhs representation of "="</returns>
		protected virtual bool ParseAttrName(out string sName)
			{
			var ehld = new EntityHolder(EEntityRole.AttrName);
			ParseEntity(ehld);

			sName = null;
			// A quoted name is kept wrapped in double quotes and gets no value; this is how quoted
			// DOCTYPE strings become attribute names.
			if (ehld.bQuoted)
				{
				sName = '"' + ehld.xs + '"';
				return false;
				}

			// Whitespace is allowed before '='. Any other char is put back for the next attribute.
			ehld.ich = Parser.NextNonWhiteSpace();
			ehld.etk = XTokens.Token(ehld.ich);
			if (XTokens.EToken.EOF == ehld.etk)
				throw new XHTMLParserException(this, "EOF in attribute");
			sName = ehld.xs;
			if (XTokens.EToken.RHSMark != ehld.etk)
				{
				Parser.PutBackChar(ehld.ich);
				return false;
				}
			return true;
			}

		/// <summary>
		/// Creates a new node for some non-literal tag discovered in the process of parsing an existing tag
		/// </summary>
		/// <param name="sTag">Tag name</param>
		/// <returns>New node of appropriate type for the tag name</returns>
		protected virtual XNode CreateChildNode(string sTag)
			{
			return Parser.CreateNode(this, sTag);
			}

		/// <summary>
		/// Creates a literal text node among the children of a tag node.  If the literal has zero length, nothing is created.
		/// </summary>
		/// <param name="xs">A builder object holding the literal text</param>
		protected void AddChildTextNodeIf(XString xs)
			{
			if (xs.Text.Length > 0)
				{
				AddChildTextNode(xs);
				// The shared buffer is cleared after the node is made, ready for the next run of
				// text.
				xs.Text.Length = 0;
				}
			}

		/// <summary>
		/// Creates an XText note froma builder that holds text
		/// </summary>
		/// <param name="s">holds text in a shared string builder</param>
		protected virtual void AddChildTextNode(string s)
			{
			XText xndText = Parser.MakeTextNode(this, s);
			// Text nodes are closed at once, so SetClosed never treats them as open children.
			xndText.SetClosed();
			Children.Add(xndText);

			// Optional trace for debugging.  Specially treating pure whitespace text nodes optimizes 
			// performance while improving trace program quality 
			bool bPureWhitespace = xndText.IsWhitespace();
			if (Parser.TraceWhitespace || !bPureWhitespace)
				Parser.Trace(this, 1, "Text", string.Format("'{0}'", s));
			}

		protected virtual XPair MakeAttrPair(string sAttr, string sValue, XPair.EQuote eq)
			{
			return new XPair(sAttr, sValue, eq);
			}

		/// <summary>
		/// Replaces the client node self with a brand new node of a possibly new type 
		/// associated with a new name.  The replacement is inserted in place into the 
		/// node tree presented by the XHTML parser.
		/// </summary>
		/// <param name="sTagNew">The tag name to replace the current node's tag.</param>
		/// <returns>The newly created node of the new name</returns>
		public XNode ReplaceSelf(string sTagNew)
			{
			return ReplaceSelf(sTagNew, null);
			}

		/// <summary>
		/// Replaces the client node self with a brand new node of a possibly new type 
		/// associated with a new name.  The replacement is inserted in place into the 
		/// node tree presented by the XHTML parser.
		/// </summary>
		/// <param name="sTagNew">The tag name to replace the current node's tag.</param>
		/// <param name="xndNew">Use this replacement rather than generate a new node from scratch</param>
		/// <returns>The newly created node of the new name</returns>
		/// <remarks>If xndNew is specified it will be used as the replacement node, and eventually
		/// returned.  In this case, its type must be compatible with the type of this object, and
		/// its Parent must be equal to the parent of this object.  The returned node will have its
		/// Tag member set to sTagNew, and its contents/children will be the same as this.  Note that
		/// this function may lead to unpredictable JIT optimization results on the client version, so
		/// the desired idiom for text or script node replacement requires a taking in of the return
		/// value and a dynamic cast, i.e. XScript xSnew = xs.ReplaceSelf(newTag) as XScript;
		/// </remarks>
		public virtual XNode ReplaceSelf(string sTagNew, XNode xndNew)
			{
			if (this.Parent == null)
				throw new XHTMLParserException(this, "attempt to replace anchor XHTML node");
			if (xndNew == null)
				{
				if (this == null)
					throw new XHTMLParserException(this, "attempt to replace non-XNode");
				xndNew = Parser.CreateDefaultNode(this.Parent);
				}
			else
				{
				// A supplied replacement must have the same runtime type and the same parent.
				if (this.GetType() != xndNew.GetType())
					throw new XHTMLParserException(this, "invalid replacement attempt for XHTML node (bad type)");
				if (xndNew.Parent != this.Parent)
					throw new XHTMLParserException(this, "invalid replacement attempt for XHTML node (bad parent)");
				}

			xndNew.Tag = sTagNew;

			int iMe = -1;
			// The position is found by reference, not by tag.
			for (int i = 0; i < this.Parent.Children.Count; i++)
				if (this.Parent.Children[i] == this)
					{ iMe = i; break; }
			if (iMe < 0)
				throw new XHTMLParserException(this, "malformed parse tree during node replacement");

			this.Parent.Children[iMe] = xndNew;
			// The child list is handed over, not copied, and each child is re-parented. The old
			// node is then left with no parent, children or parser and must not be used again.
			xndNew.lstChild = this.Children;
			foreach (XNode xndChild in xndNew.lstChild)
				xndChild.xnParent = xndNew;
			xndNew.lstAttr = this.lstAttr;
			xndNew.bClosed = bClosed; xndNew.bEndTagFound = bEndTagFound; xndNew.bDangling = bDangling;
			xndNew.cLine = cLine; xndNew.cChar = cChar;

			this.lstChild = null;
			this.xnParent = null;
			this.xParser = null; // let all the elements fall

			return xndNew;
			}

		/// <returns>Description of this node type</returns>
		public override string ToString()
			{
			string sThisTag = (Tag == null ? "??" : Tag);
			string sParentTag = (Parent == null || (Parent.Tag == null) ? "??" : Parent.Tag);
			string sOut =
				string.Format("{0}: {1}/{2}/{3}",
							  GetType().Name, sThisTag, sParentTag, Depth);
			return sOut;
			}

		/// <summary>
		/// Finds all the nodes in this source which match a tag name
		/// </summary>
		/// <param name="sTag">The name to match</param>
		/// <returns>A list of matching nodes</returns>
		public XNodeList CollectByTag(string sTag)
			{
			var lstnd = new XNodeList();
			CollectByTag(sTag, lstnd);
			return lstnd;
			}

		/// <summary>
		/// Finds all the nodes in this source which match a tag name
		/// </summary>
		/// <param name="sTag">The name to match</param>
		/// <param name="lstnd">A list of matching nodes</param>
		internal void CollectByTag(string sTag, XNodeList lstnd)
			{
			// This is an exact, case-sensitive match, unlike CompareTags, and traversal is
			// pre-order.
			if (Tag != null && Tag == sTag)
				lstnd.Add(this);
			foreach (var xnd in Children)
				xnd.CollectByTag(sTag, lstnd);
			}

		/// <summary>
		/// Returns concatenated text conveyed in any literal (XText) nodes under this element only
		/// </summary>
		/// <returns>string</returns>
		public string InnerText()
			{
			var sb = new StringBuilder(1000);
			InnerText(sb);
			return sb.ToString();
			}

		/// <summary>
		/// helper to create text
		/// </summary>
		internal virtual void InnerText(StringBuilder sb)
			{
			int len;
			foreach (var xnd in Children)
				{
				len = sb.Length;
				sb.Append(xnd.InnerText());
				// A space follows each child that added text, so two such children "a" and "b"
				// give "a b ".
				if (len != sb.Length)
					sb.Append(" ");
				}
			}

		#region Members
		/// <summary>
		/// This shared default is returned by TagClosureChar; node types change it by overriding
		/// ClosureChar.
		/// </summary>
		private static char chClosure = '/';
		private XNodeList lstChild = new XNodeList();
		private XPairList lstAttr = new XPairList();

		private string sTag;
		private XTagInfo xti;
		private XNode xnParent;
		private XHTMLParser xParser;
		private int cDepth, cLine, cChar;
		private bool bClosed, bEndTagFound, bDangling;
		#endregion
		}
   }
}
