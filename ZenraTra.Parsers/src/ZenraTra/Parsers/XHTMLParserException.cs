/*
 * Defines an exception that records the parse node where a problem was found. It copies that
 * node's line, character position and parser, and when a node is given its message ends with the
 * 1-based position.
 */
using System;
using System.Text;

namespace ZenraTra.Parsers
{
	public class XHTMLParserException : Exception
	{

		XHTMLParser.XNode xnd = null;

		public XHTMLParser.XNode Node
		{
			get { return xnd; }
			set
			{
				xnd = value;
				LineNumber = xnd.LineNumber;
				CharCount = xnd.CharCount;
				Parser = xnd.Parser;
			}
		}

		public int LineNumber 
		{ get; set; }

		public int CharCount
		{ get; set; }

		public XHTMLParser Parser
		{ get; set; }

		public XHTMLParserException( XHTMLParser.XNode xnd, string sMsg )
			: base( FormatMessage( xnd, sMsg ) )
		{
			// With a null node the Node setter is skipped, so LineNumber and CharCount stay 0 and
			// Parser stays null.
			if (xnd != null)
				this.Node = xnd;
		}

		public XHTMLParserException( XHTMLParser.XNode xnd, string sMsg, Exception exInner )
			: base( FormatMessage( xnd, sMsg ), exInner )
		{
			if (xnd != null)
				this.Node = xnd;
		}

		protected static string FormatMessage( XHTMLParser.XNode xnd, string sMsg )
		{
			StringBuilder sb = new StringBuilder( sMsg );
			if ( xnd != null )
				sb.AppendFormat( " (line {0}, char {1})",
					xnd.LineNumber + 1, xnd.CharCount + 1 );
			return sb.ToString();
		}
	}


}
