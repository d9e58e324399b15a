using System;
using System.IO;
using System.Text;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// Summary description for XHTMLGenerator.
	/// </summary>
	public abstract class XHTMLGenerator
	{
		protected XHTMLParser parser;
		protected int cLineChars = 0;
		protected bool bPutTrademarkAlready = false;
		protected string sTrademarkProductVersion;
		protected bool bPutXMLHeader = false;
		protected bool bReformat = true;
		protected bool bStrict = false; // whether to always use closing tags
		protected string sNewLine = "\r\n";
		public static string TabDefault
		{
			get{return XHTMLGenerator.sTabDefault;}
			set{XHTMLGenerator.sTabDefault = value;}
		}
		/// <summary>
		/// Copied from the static default when the generator is constructed; changing TabDefault
		/// later affects only generators built afterwards.
		/// </summary>
		protected string sTab = XHTMLGenerator.sTabDefault;
		protected int cLineMax = 100;
		protected int cReformatBlock = 0; // counter tracking no-reformat blocks
		protected char chWhite = ' ';
		protected char chTagOpen = '<';
		protected char chTagClose = '>';
		protected char chClosure = '/';
		protected bool bPutTrademark = true; // whether to put trademark comment
		protected XHTMLParser.EDoctype eDocTypeSave;

		public abstract void PutCharBase(char ch);
		public abstract void PutStringBase(string s);

		public XHTMLGenerator (XHTMLParser parser, string sTrademarkProductVersion)
			: this (parser, parser.Doctype, sTrademarkProductVersion)
		{
		}

		public XHTMLGenerator(
			XHTMLParser parser, XHTMLParser.EDoctype edtSave, string sTrademarkProductVersion
			)
		{
			this.eDocTypeSave = edtSave;
			this.parser = parser;
			this.sTrademarkProductVersion = sTrademarkProductVersion;
			// A null product version turns the trademark comment off.
			if (sTrademarkProductVersion == null)
				bPutTrademark = false;

			// Markup characters come from the parser's token table, so the output uses the same
			// characters the parser recognizes.
			chWhite = XHTMLParser.XTokens.GetChar(XHTMLParser.XTokens.EToken.WhiteSpace);
			chTagOpen = XHTMLParser.XTokens.GetChar(XHTMLParser.XTokens.EToken.TagOpen);
			chTagClose = XHTMLParser.XTokens.GetChar(XHTMLParser.XTokens.EToken.TagClose);
			chClosure = XHTMLParser.XTokens.GetChar(XHTMLParser.XTokens.EToken.ClosureMark);

			// An Unknown doctype falls back to the doctype the parser detected.
			if (eDocTypeSave == XHTMLParser.EDoctype.Unknown)
				eDocTypeSave = parser.Doctype;
		}

		/// <summary>
		/// Reports whether hermetic doctype is HTML
		/// </summary>
		public bool IsHTML
		{
			get{return DoctypeSave == XHTMLParser.EDoctype.HTML;}
		}

		/// <summary>
		/// hermetic doctype of HTML file
		/// </summary>
		public XHTMLParser.EDoctype DoctypeSave
		{
			get{return eDocTypeSave;}
			protected set{eDocTypeSave = value;}
		}

		/// <summary>
		/// true: while generating an XHTML file, put the XML header.
		/// If HTML generation, will be ignored.
		/// </summary>
		public bool PutXMLHeader
		{
			get{return bPutXMLHeader;}
			set
			{
				// The header is kept only for XHTML; setting true for any other doctype stores
				// false.
				XHTMLParser.EDoctype eDT = this.DoctypeSave;
				if (eDT == XHTMLParser.EDoctype.XHTML)
				{
					bPutXMLHeader = value;
				}
				else
				{
					bPutXMLHeader = false;
				}
			}
		}

		/// <summary>
		/// true: always put closing tags on partnered tags
		/// </summary>
		public bool Strict
		{
			get{return bStrict;}
			set{bStrict = value;}
		}

		/// <summary>
		/// true: reformat generated XHTML into multiline with linebreaking <= LineMax; default is true.
		/// An input string with newlines will be suppressed into a single line.
		/// </summary>
		public bool Reformat
		{
			get{return bReformat;}
			set{bReformat = value;}
		}

		/// <summary>
		/// newline, normally /r/n
		/// </summary>
		public string NewLine
		{
			get{return sNewLine;}
			set{sNewLine = value;}
		}

		/// <summary>
		/// maximum allowed length of one text line, in char 
		/// </summary>
		public int LineMax
		{
			get{return cLineMax;}
			set{cLineMax = value;}
		}

		/// <summary>
		/// indent string for .Tab attribute
		/// </summary>
		public string Tab
		{
			get{return sTab;}
			set{sTab = value;}
		}
		
		/// <summary>
		/// true: put the trademark comment
		/// </summary>
		public bool PutTrademark
		{
			get{return bPutTrademark;}
			set{bPutTrademark = value;}
		}

		/// <summary>
		/// trademark product and version for comment
		/// </summary>
		public string TrademarkProductVersion
		{
			get{return sTrademarkProductVersion;}
			set{sTrademarkProductVersion = value;}
		}

		protected bool AllowReformat()
		{
			// Reformatting is off while inside any no-reformat element such as pre; the counter
			// lets nested blocks re-enable it only when the outermost one closes.
			return (Reformat && cReformatBlock == 0);
		}

		protected bool IsLineBreakNeeded(int cchInc)
		{
			// A negative LineMax disables line breaking.
			if (LineMax < 0)
				return false;

			// With cLineMax 100, 95 chars already on the line plus a 5-char string reaches 100, so
			// a break comes first.
			return cchInc + cLineChars >= cLineMax;
		}

		protected bool IsReformattableTag(string sTag)
		{
			foreach(string s in asTagsNoReformat)
			{
				if(0 == string.Compare(s, sTag, true))
					return false;
			}
			return true;
		}

		protected void CheckFormatability(XHTMLParser.XNode xnd, bool bOpen)
		{
			if (false == IsReformattableTag(xnd.Tag))
			{
				if (bOpen == true)
				{
					// Open and close calls must pair up, or cReformatBlock never returns to zero
					// and reformatting stays off.
					cReformatBlock++;
				}
				else
				{
					this.cReformatBlock--;
				}
			}
		}

		protected delegate void AfterChildren(XHTMLParser.XNode xnd);

		public virtual void Generate()
		{
			// Counters are reset so a repeated Generate starts at the beginning of a line with
			// reformatting enabled.
			cReformatBlock = cLineChars = 0;
			XHTMLParser.XNode xndRoot = parser.Anchor;
			AfterChildren ahdlr = null;

			// The header is written only when the root has children and the first is not already
			// an XML declaration.
			if (PutXMLHeader && xndRoot.Children.Count > 0 && false == (xndRoot.Children[0] is XHTMLParser.XXMLNode))
			{ // root node doesn't have an XML header
				this.PutString(sXMLHeader, false);
				this.PutLineBreak();
			}

			if (PutTrademark)
			{
				ahdlr = new AfterChildren(AfterChildrenTrademarking);
				// Reset so the trademark comment appears once per Generate.
				bPutTrademarkAlready = false;
			}

			foreach (XHTMLParser.XNode xnd in xndRoot.Children)
			{
				Generate(xnd, ahdlr);
			}
		} // Generate

		/// <summary>
		/// insert HTML comment on Reformat
		/// </summary>
		protected void AfterChildrenTrademarking(XHTMLParser.XNode xnd)
		{
			if (bPutTrademarkAlready) return;

			// The comment goes only after the anchor's last direct child.
			if (parser.Anchor == xnd.Parent && parser.Anchor != null)
			{
				XHTMLParser.XNode xndLast = parser.Anchor.Children[parser.Anchor.Children.Count - 1];
				if(xndLast == xnd)
				{ // after the anchor's last child
					string sCommentTrademark = string.Format("Processed by {0}", sTrademarkProductVersion);
					PutLineBreak();
					PutComment(sCommentTrademark);
					PutLineBreak();
					bPutTrademarkAlready = true;
				}
			}
		} // AfterChildrenTrademarking

		protected static string sXMLHeader = @"<?xml version=""1.0"" encoding=""utf-8""?>";
		protected static string sTabDefault = "    ";
		protected static string[] asTagsNoReformat = {"pre"};

		public string Indent(XHTMLParser.XNode xnd)
		{
			StringBuilder sb = new StringBuilder();
			// Depth 1 gets no indent; depth 3 gets two copies of sTab.
			for (int i = 1; i < xnd.Depth; i++)
				sb.Append(sTab);
			return sb.ToString();
		}

		public void PutBreakIndent(XHTMLParser.XNode xnd)
		{
			if (false == AllowReformat())
				return; // no break or exploded indent if non reformatting
	
			PutLineBreak();
			PutString(Indent(xnd));
		}

		protected void PutLineBreak()
		{
			PutStringBase(sNewLine);
			cLineChars = 0;
		}

		protected void PutChar(char ch)
		{
			cLineChars++;
			PutCharBase(ch);
		}

		protected void PutBreakableString(string sText)
		{
			// With reformatting, the text is trimmed and each run of whitespace becomes one
			// chWhite; without it, eTok is Unknown, so every character passes through unchanged.
			string sEdit = AllowReformat() ? sText.Trim() : sText;

			int cWhiteSpaceSeq = 0; // count total whitespace seen since last nonwhitespace
			foreach (char ch in sEdit)
			{
				XHTMLParser.XTokens.EToken eTok = AllowReformat()
					? XHTMLParser.XTokens.Token(ch)
					: XHTMLParser.XTokens.EToken.Unknown;
				if(eTok == XHTMLParser.XTokens.EToken.WhiteSpace)
				{
					cWhiteSpaceSeq++;
				}
				else
				{
					if (cWhiteSpaceSeq > 0)
					{
						cWhiteSpaceSeq = 0;
						PutChar(chWhite); // reduce to single white on output IF allow reformat
						// Breaks happen only after a collapsed space, so words are never split and
						// a single long word can exceed LineMax.
						if(IsLineBreakNeeded(0))
							PutLineBreak();
					}
					PutChar(ch);
				}
			}
		} // PutBreakableString
			

		protected void PutTagAndAttributes(XHTMLParser.XNode xnd)
		{
			PutBreakIndent(xnd); // no effect if explode disallowed
			PutChar(chTagOpen);
			PutString(xnd.Tag, false);
			XHTMLParser.XTagInfo tgin = xnd.TagInfo();
			bool bASPCode = (tgin.Info & XHTMLParser.XTagInfo.EInfo.ASPCode) != 0;
			foreach (XHTMLParser.XPair xp in xnd.Attributes)
			{
				// Attributes of ASP code tags are written with no separating space.
				if(false == bASPCode) // don't put spaces in ASP
					PutChar(chWhite);
				PutString(xp.ToString(Strict), false);
			}
		}

		protected void PutCloseTag(XHTMLParser.XNode xnd)
		{
			PutBreakIndent(xnd);
			PutChar(chTagOpen);
			PutChar(xnd.ClosureChar); // Opt HTML may us self closing here
			PutString(xnd.Tag, false);
			PutChar(chTagClose);
		}

		/// <summary>
		/// break this string if too long.
		/// </summary>
		protected void PutString(string s)
		{
			PutString(s, true);
		}

		/// <summary>
		/// bAllowLineBreak = false: DO NOT break or otherwise alter this string
		/// </summary>
		protected void PutString(string s, bool bAllowLineBreak)
		{
			if (bAllowLineBreak)
			{
				// The check comes before counting, so a string that would overflow starts on the
				// new line.
				if (IsLineBreakNeeded(s.Length))
					PutLineBreak();
			}
			cLineChars += s.Length;
			PutStringBase(s);
		}

		protected void PutComment(string s)
		{
			PutString("<!--", false);
			PutBreakableString(s);
			PutString("-->", false);
		}

		protected void PutScript(XHTMLParser.XScript xnd)
		{
			PutTagAndAttributes(xnd);
			PutChar(chTagClose);
			// Script and style bodies are written unchanged and never broken.
			PutString(xnd.Text, false);
			PutCloseTag(xnd);
		}

		protected void PutStyle(XHTMLParser.XStyle xnd)
		{
			PutTagAndAttributes(xnd);
			PutChar(chTagClose);
			PutString(xnd.Text, false);
			PutCloseTag(xnd);
		}

		protected void GenerateText(XHTMLParser.XTextBase xtxt)
		{
			// Exact type matching: XComment derives from XText but must take the comment branch,
			// and any other XTextBase subtype throws.
			if(xtxt.GetType() == typeof(XHTMLParser.XComment))
			{
				this.PutBreakIndent(xtxt);
				this.PutComment(xtxt.Text);
			}
			else if (xtxt.GetType() == typeof(XHTMLParser.XScript))
			{
				PutScript((XHTMLParser.XScript)xtxt);
			}
			else if (xtxt.GetType() == typeof(XHTMLParser.XStyle))
			{
				this.PutStyle((XHTMLParser.XStyle)xtxt);
			}
			else if (xtxt.GetType() == typeof(XHTMLParser.XText))
			{
				this.PutBreakableString(xtxt.Text);
			}
			else
			{
				throw new XHTMLParserException(xtxt, "Unknown text node in HTML generation");
			}
		}

		protected virtual void Generate(XHTMLParser.XNode xnd, AfterChildren aftchld)
		{
			XHTMLParser.XTextBase xtxt = xnd as XHTMLParser.XTextBase;
			if (xtxt != null)
			{ // several text types
				GenerateText(xtxt);
				return;
			}

			CheckFormatability(xnd, true);

			PutTagAndAttributes(xnd);

			// In HTML output, a dangling element is treated as having an optional end tag.
			bool bIsOptTag = DoctypeSave == XHTMLParser.EDoctype.HTML && xnd.Dangling;
			bool bMustClose = MustClose(xnd, bIsOptTag); // need a separate closing tag
			// bAllText is computed only when reformatting. A node whose children are all
			// whitespace text is treated as empty, so that whitespace is dropped.
			bool bAllWhitespace = false, bAllText = Reformat ? AllTextChildren(xnd, out bAllWhitespace) : false;

			if (xnd.Children.Count > 0 && !bAllWhitespace)
			{ // close tag (=">") and do descendent tags
				PutChar(chTagClose);
				foreach (XHTMLParser.XNode xndChild in xnd.Children)
					Generate(xndChild, aftchld);
				if(!bIsOptTag || !bAllText)
				{
					if(!bIsOptTag)
						this.PutCloseTag(xnd);
				}
				// The callback runs only for elements that wrote children, so the trademark is
				// skipped when the anchor's last child is text or has no children.
				if(aftchld != null)
					aftchld(xnd);
			} // children?
			else if (bMustClose)
			{ // need a separate closing tag
				// A separate end tag is written only for HTML output that had a recorded end tag;
				// otherwise the self-closing form is used, with a space before '/' as in "<br />".
				if(xnd.EndTagFound && IsHTML)
				{ // we have a recorded closing tag
					PutChar(chTagClose); // not a selfcloser
					PutCloseTag(xnd);
				}
				else
				{ // no recorded closing tag, use self-closing syntax
					char chClosure = xnd.ClosureChar;
					if (this.chClosure == chClosure)
						PutChar(chWhite); // separate slash closure as XHTML require from attribute
					PutChar(chClosure);
					PutChar(chTagClose);
				}
			}
			else // no closing tag needed
				PutChar(chTagClose);

			// Must mirror the call at the top on every non-text path, or cReformatBlock drifts.
			CheckFormatability(xnd, false);
		}

		private bool MustClose(XHTMLParser.XNode xnd, bool bDangling)
		{ // determines whether a non-self-closing tag must output a closing tag after its children
			XHTMLParser.XTagInfo tgin = xnd.TagInfo();
			if (null == tgin)
				throw new XHTMLParserException(xnd, "missing tag information during HTML generation");
			
			// NeverClosing takes precedence over Strict.
			if((tgin.Info & XHTMLParser.XTagInfo.EInfo.NeverClosing) > 0)
				return false; // input doesn't get a closing tag

			// otherwise, this may be self-closing and require all or only a slash
			if (Strict)// strict should usually run with no-reformat too for easier text maintenance
				return true;

			// Without Strict, self-closing tags and dangling HTML tags get no separate end tag.
			return ((tgin.Info & XHTMLParser.XTagInfo.EInfo.SelfClosing) == 0 && false == bDangling); // self closing tag without end is self-closed
		}

		private bool AllTextChildren(XHTMLParser.XNode xnd, out bool bAllWhitespace)
		{
			int cText = 0, cTextWhite = 0;
			foreach (XHTMLParser.XNode xndChild in xnd.Children)
				if(xndChild is XHTMLParser.XText)
				{
					cText++;
					XHTMLParser.XText xtxt = (XHTMLParser.XText)xndChild;
					if (xtxt.IsWhitespace())
						cTextWhite++;
				}
			// Only XText children count as text, so a comment child makes both results false.
			bAllWhitespace = (cTextWhite == xnd.Children.Count);
			return cText == xnd.Children.Count;
		}

	} // XHTMLGenerator

	#region ForwardRecognizer
	/// <summary>
	/// Stream with differing logic about a preceding text (region) 
	/// 
	/// For each new character to track, consider the
	/// text region ending with the character.
	/// Two values tell us:
	/// (1) if the current region has at least N chars
	/// (2) if the current region contains R, where R is a single string predefined at construction.
	/// </summary>
	public class ForwardRecognizer
	{
		/// <summary>
		/// Starting at -1 makes the first Next write slot 0.
		/// </summary>
		private int cchPrior, idxPrior = -1;
		private char[] achPrior;
		private string sFind;
		private bool bIgnoreCase;

		public ForwardRecognizer(string sFind, bool bIgnoreCase)
		{
			Reset(sFind, bIgnoreCase);
		}

		public void Reset(string sFind, bool bIgnoreCase)
		{
			this.sFind = sFind;
			this.bIgnoreCase = bIgnoreCase;
			// The buffer keeps exactly the last sFind.Length characters; sFind must be non-empty,
			// since Next writes into this buffer.
			achPrior = new char[sFind.Length];
			cchPrior = 0;
			idxPrior = -1;
		}

		/// <summary>
		/// Registers a new char in the stream.
		/// Recognizer checks whether the prior region just ended MATCHING the search string
		/// </summary>
		/// <param name="ch">next char</param>
		/// <returns>whether prior region just ended MATCHING the search string</returns>
		public bool Next(char ch)
		{
			achPrior[idxPrior = INext(idxPrior)] = ch;

			cchPrior++;

			return Compare();
		}

		/// <summary>
		/// We just got a new char and added it to the storage buffer
		/// </summary>
		private bool Compare()
		{
			// No match is possible until at least sFind.Length characters have been seen.
			if (cchPrior < sFind.Length)
				return false;

			int iSearch = idxPrior; // most recent char in buffer

			// Walks back from the newest character against sFind from its end; for sFind "-->"
			// after "a-->", it compares '>', '-', '-'.
			for (int i = achPrior.Length - 1; i >= 0 ; i--)
			{
				char ch = achPrior[iSearch], chFind = sFind[i];
				if(bIgnoreCase)
				{
					ch = char.ToLower(ch);
					chFind = char.ToLower(chFind);
				}
				if (ch != chFind)
					return false;
				iSearch = IPrior(iSearch);
			}

			return true;
		}

		/// <summary>
		/// If the buffer char advances at its end, it's circular
		/// </summary>
		private int INext(int idx)
		{
			idx = idx + 1;
			if (idx >= achPrior.Length)
				idx = 0;

			return idx;
		}

		/// <summary>
		/// If buffer index moves before its start, it's circular
		/// </summary>
		private int IPrior(int idx)
		{
			idx = idx - 1;
			if (idx < 0)
				idx = achPrior.Length - 1;

			return idx;
		}
	} // ForwardRecognize
	#endregion ForwardRecognizer
} // ZenraTra.Parsers
