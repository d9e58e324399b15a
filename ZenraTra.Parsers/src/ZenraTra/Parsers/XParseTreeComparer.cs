/*
 * Compares two parse trees in parallel from their anchors. Children are paired by position, and
 * each pair is checked for tag, node type, text and attributes, with attributes matched by name
 * regardless of order. Every mismatch goes through a virtual Mismatch hook to Error, which counts
 * it and throws XHTMLParserException once the count passes ErrorLimit. Comparison keeps going
 * after a failure, so Errors reflects all mismatches up to that limit. Trace and Mismatch are
 * empty or counting hooks for subclasses to report detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;



namespace ZenraTra.Parsers
{
	public class XParseTreeComparer
	{
		private XHTMLParser psLeft, psRight;
		int cError, cErrorLimit = 10;
		private bool bIgnoreWhitespace = false;

		public XParseTreeComparer( XHTMLParser psLeft, XHTMLParser psRight )
		{
			this.psLeft = psLeft;
			this.psRight = psRight;
		}

		public bool Compare()
		{
			// The count is reset per run, so Errors after Compare reports only this comparison.
			cError = 0;
			return this.Compare( psLeft.Anchor, psRight.Anchor );
		}

		public bool IgnoreWhitespace
		{
			get { return bIgnoreWhitespace; }
			set { bIgnoreWhitespace = value; }
		}

		public int ErrorLimit
		{ get { return cErrorLimit; } set { cErrorLimit = value; } }

		public int Errors
		{ get { return cError; } }


		protected void Error( XHTMLParser.XNode xnd )
		{
			// Pre-increment means the limit is how many errors are tolerated: with the default 10,
			// the 11th throws; with 0, the first one does.
			if ( ++cError > cErrorLimit )
				throw new XHTMLParserException( xnd, "error limit exceeded" );
		}

		protected bool Compare( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight )
		{
			Trace( xndLeft, xndRight );

			// are they both null?
			if ( xndLeft == null && xndRight == null )
				return true;

			// is one of them null?
			if ( xndLeft == null || xndRight == null )
			{
				// With IgnoreWhitespace, a node paired with nothing is accepted when it is a
				// whitespace-only text node.
				if ( this.IgnoreWhitespace && this.VoidTextOrNull( xndRight )
					&& this.VoidTextOrNull( xndLeft ) )
					return true;
				Mismatch( xndLeft, xndRight, "missing paired node" );
				return false;
			}

			// do they match with respect to tags, node types, and data?
			bool bBases = this.CompareBase( xndLeft, xndRight );
			// When tag, type or text differ, the attributes and children of this pair are not
			// examined or counted.
			if ( !bBases )
				return false;

			// do they have matching out-of-order name/value pairs?
			bool bAttributes = this.CompareAttributes( xndLeft, xndRight );

			// search only for as many nodes as needed
			int cNodes = Math.Max( xndLeft.Children.Count, xndRight.Children.Count );

			// look at node children
			bool bChildren = true;
			for ( int i = 0; i < cNodes; i++ )
			{
				XHTMLParser.XNode xndChildLeft;
				this.SafeIndex<XHTMLParser.XNode>( xndLeft.Children, i, out xndChildLeft );
				XHTMLParser.XNode xndChildRight;
				this.SafeIndex<XHTMLParser.XNode>( xndRight.Children, i, out xndChildRight );
				// No early exit, so every child pair is visited and its mismatches counted.
				if ( !this.Compare( xndChildLeft, xndChildRight ) )
					bChildren = false;
			}

			if ( bBases && bChildren )
				return bAttributes;

			// something failed
			return false;
		}

		/// <summary>
		/// Out-of-range indexes yield default(T) (null for nodes) instead of throwing.
		/// </summary>
		protected bool SafeIndex<T>( List<T> lstt, int idx, out T t )
		{
			t = default( T );
			if ( idx < 0 || idx >= lstt.Count )
				return false;
			t = lstt[idx];
			return true;
		}

		protected class DictAttrPair :
			Dictionary<string, AttrPair>
		{ }

		protected struct AttrPair
		{
			public XHTMLParser.XPair xpLeft;
			public XHTMLParser.XPair xpRight;
		}

		protected void IndexAttributes( XHTMLParser.XNode xnd, DictAttrPair dap, bool bLeft )
		{
			foreach ( XHTMLParser.XPair xp in xnd.Attributes )
			{
				AttrPair ap;
				// AttrPair is a struct, so the updated copy must be written back below. If a node
				// repeats an attribute name, only its last pair is kept.
				if ( !dap.TryGetValue( xp.Attribute, out ap ) )
					ap = new AttrPair();
				if ( bLeft )
					ap.xpLeft = xp;
				else
					ap.xpRight = xp;
				dap[xp.Attribute] = ap;
			}
		}

		protected bool CompareAttributes( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight )
		{
			DictAttrPair dap = new DictAttrPair();

			this.IndexAttributes( xndLeft, dap, true );
			this.IndexAttributes( xndRight, dap, false );

			bool bAll = true;
			foreach ( AttrPair ap in dap.Values )
			{
				string s = null;
				if ( ap.xpLeft == null )
					s = "attribute missing from left";
				else
					if ( ap.xpRight == null )
						s = "attribute missing from right";
					else
						if ( !this.Compare( ap.xpLeft, ap.xpRight ) )
							s = "attribute name or data differ";
				if ( s != null )
				{
					// Each differing or one-sided attribute is reported and counted separately.
					Mismatch( xndLeft, xndRight, ap.xpLeft, ap.xpRight, s );
					bAll = false;
				}
			}

			return bAll;
		}

		protected virtual bool Compare( XHTMLParser.XPair xpLeft, XHTMLParser.XPair xpRight )
		{
			Trace( xpLeft, xpRight );

			// are they both null?
			if ( xpLeft == null && xpRight == null )
				return true;

			// is one of them null?
			if ( xpLeft == null || xpRight == null )
				return false;

			// Pairs are equal only when their string forms match, so the name, the data and their
			// formatting all count.
			string sL = xpLeft.ToString();
			string sR = xpRight.ToString();

			return sL == sR;
		}

		protected virtual bool CompareBase( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight )
		{
			// Each check increments cL, and cR stays level only if the check passed. For example,
			// equal tags but different types give cL 2 and cR 1, so a single mismatch is reported.
			// That mismatch uses the message of the last failed check.
			int cL = 0, cR = 0;
			string s = null;

			cL++; cR++;
			if ( xndLeft.Tag != xndRight.Tag )
			{
				cR--;
				s = "tags different";
			}
			cL++; cR++;
			if ( xndLeft.GetType() != xndRight.GetType() )
			{
				cR--;
				s = string.Format( "node types differ: {0} <> {1}",
					xndLeft.GetType().ToString(), xndRight.GetType().ToString() );
			}

			XHTMLParser.XText xtL = xndLeft as XHTMLParser.XText;
			XHTMLParser.XText xtR = xndRight as XHTMLParser.XText;
			if ( xtL != null || xtR != null )
			{
				cL++;
				// A text failure is already reported inside Compare(XText), so this returns
				// without a second report.
				if ( !this.Compare( xtL, xtR ) )
					return false;
				cR++;
			}

			// just one instance of a mismatch matching box, too...
			if ( cL != cR )
			{
				Mismatch( xndLeft, xndRight, s );
				return false;
			}

			return true;
		}

		protected bool VoidTextOrNull( XHTMLParser.XNode xnd )
		{
			if ( xnd == null )
				return true;
			return this.VoidText( xnd );
		}

		protected bool VoidText( XHTMLParser.XNode xnd )
		{
			XHTMLParser.XText xt = xnd as XHTMLParser.XText;
			if ( xt == null )
				return false;
			// A text node counts as ignorable only when IsWhitespace holds for it.
			return xt.IsWhitespace();
		}

		protected virtual bool Compare( XHTMLParser.XText xtLeft, XHTMLParser.XText xtRight )
		{
			// are they both null?
			if ( xtLeft == null && xtRight == null )
				return true;

			// is one of them null?
			if ( xtLeft == null || xtRight == null )
			{
				Mismatch( xtLeft, xtRight, "missing paired text node" );
				return false;
			}

			string sL = xtLeft.Text;
			string sR = xtRight.Text;

			if ( this.IgnoreWhitespace )
			{
				// All whitespace is removed, not just trimmed, so "a b" and "ab" compare equal.
				sL = WithoutWhitespace( sL );
				sR = WithoutWhitespace( sR );
			}

			if ( sL != sR )
			{
				Mismatch( xtLeft, xtRight, "text mismatch" );
				return false;
			}

			return true;
		}

		protected static string WithoutWhitespace( string s )
		{
			StringBuilder sb = new StringBuilder();
			char c;
			for ( int i = 0 ; i < s.Length ; i++ )
			{
				c = s[i];
				// Char.IsWhiteSpace also counts Unicode spaces and line breaks, not only ASCII
				// blanks.
				if ( !Char.IsWhiteSpace( c ) )
					sb.Append( c );
			}
			return sb.ToString();
		}

		protected virtual void Trace( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight )
		{ }
			
		protected virtual void Trace( XHTMLParser.XPair xpLeft, XHTMLParser.XPair xpRight )
		{ }

		protected virtual void Mismatch( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight, string sMsg )
		{
			// warning: mismatched XNode children in XNode pair
			this.Error( xndLeft );
		}

		/// <summary>
		/// Passes no node to Error, so if an attribute mismatch trips the limit, the exception
		/// carries no position.
		/// </summary>
		protected virtual void Mismatch( XHTMLParser.XNode xndLeft, XHTMLParser.XNode xndRight,
			XHTMLParser.XPair xpLeft, XHTMLParser.XPair xpRight, string sMsg )
		{
			// warning: mismatched attributes in XNode pair
			this.Error( null );
		}

		protected virtual void Mismatch( XHTMLParser.XText xtLeft, XHTMLParser.XText xtRight, string sMsg )
		{
			// warning: mismatched XText children in XText pair
			this.Error( xtLeft );
		}
	}
}
