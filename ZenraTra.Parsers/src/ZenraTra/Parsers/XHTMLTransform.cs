/*
 * Conforms a parsed document's XML declaration, DOCTYPE and html element to a template document
 * held in Declaration. The template is parsed, then the nodes of each kind are collected from both
 * the template and the target parser. For each kind flagged in efAlter, the target node's
 * attributes are replaced with copies of the template's. If the target lacks a declaration or
 * DOCTYPE node, one is created at the front of the anchor's children. A rewritten DOCTYPE is
 * reparsed and reported back to the parser.
 */
using System;
using System.IO;

namespace ZenraTra.Parsers
{
	/*
	 * analyze html, making it gospel html/xml, 
	 * along with appropriate xml, doctype, etc. declarations
	 * transformer can already parse according to general strictness (and compose)
	 * 
	 * for now, let's say processors can/should require propert xml namespace/DOCTYPE declarations
	 *  that's it: we just augment the analysis of declarations...
	 */
	public class XHTMLTransform
	{
		protected XHTMLParser parser;
		protected XHTMLParser.XTagInfo.EInfo efAlter = XHTMLParser.XTagInfo.EInfo.Doctype;

		public XHTMLTransform( XHTMLParser parser, XHTMLParser.XTagInfo.EInfo efAlter )
		{
			this.parser = parser;
			this.efAlter = efAlter;
		}

		/// <summary>
		/// Default template: an XML declaration, an XHTML 1.0 Transitional DOCTYPE and an empty
		/// html element whose attributes are the ones copied onto the target.
		/// </summary>
		private static string sXhtmlDeclDefault =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>"+
			"<!DOCTYPE html PUBLIC \""+
			  "-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">"+
			"<html lang=\"en\" xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">"+" "+
			"</html>";
		protected string sXhtmlDecl = sXhtmlDeclDefault;

		public string Declaration
		{ get { return sXhtmlDecl; } set { sXhtmlDecl = value; } }

		/// <summary>
		/// Holds, for one tree, the last node found of each of the three kinds, or null where none
		/// was found.
		/// </summary>
		protected struct XNodeSet
		{
			public XHTMLParser.XNode xndXml;
			public XHTMLParser.XNode xndDoc;
			public XHTMLParser.XNode xndHtml;

			public void Reset()
			{ xndHtml = xndDoc = xndXml = null; }
		}

		public void Transform()
		{
			StringReader strer = new StringReader( Declaration );
			// The template is parsed on its own stream and then searched like any other parser by
			// GetNodeSet.
			XParseStream psn = new XParseStream( strer );
			psn.Parse();

			XNodeSet xns = this.GetNodeSet( psn );
			// All three nodes must come out of the template, or there is nothing to copy from.
			if ( xns.xndHtml == null || xns.xndDoc == null || xns.xndXml == null )
				throw new ApplicationException( "bad DOCTYPE parse in XHTMLTransform" );

			XNodeSet xnsReal = this.GetNodeSet( parser );

			// The html node is never created, only re-attributed, so the input must already have
			// one.
			if ( xnsReal.xndHtml == null )
				throw new ApplicationException( "missing HTML node in XHTMLTransform imput" );

			// for now, we do this in a particular order, but without trying to be generic
			if ( (efAlter & XHTMLParser.XTagInfo.EInfo.HTML) > 0 )
				AugmentNode( xnsReal.xndHtml, xns.xndHtml, XHTMLParser.XTagInfo.EInfo.HTML );

			if ( (efAlter & XHTMLParser.XTagInfo.EInfo.Doctype) > 0 )
			{
				XHTMLParser.XNode xnd = this.AugmentNode( xnsReal.xndDoc, xns.xndDoc, XHTMLParser.XTagInfo.EInfo.Doctype );
				XHTMLParser.XDoctypeNode xdn = xnd as XHTMLParser.XDoctypeNode;
				// A target DOCTYPE-flagged node that is not an XDoctypeNode is rejected, with its
				// position in the message.
				if ( xdn == null )
					throw new XHTMLParserException( xnd, "invalid DOCTYPE node during XHTMLTransform" );
				// The attributes were just replaced wholesale, so the node reparses them before
				// the parser is notified of the DOCTYPE.
				xdn.ReparseAttributes();
				parser.DoctypeNotify( xdn );
			}

			if ( (efAlter & XHTMLParser.XTagInfo.EInfo.XML) > 0 )
				AugmentNode( xnsReal.xndXml, xns.xndXml, XHTMLParser.XTagInfo.EInfo.XML );
		}

		protected XNodeSet GetNodeSet( XHTMLParser parseTree )
		{
			XNodeSet xns = new XNodeSet();
			xns.Reset();

			// Later matches overwrite earlier ones, so the last node of each kind wins. A node
			// whose info carries several flags fills several slots.
			foreach ( XHTMLParser.XNode xnd in parseTree )
			{
				if ( (xnd.TagInfo().Info & XHTMLParser.XTagInfo.EInfo.HTML) > 0 )
					xns.xndHtml = xnd;
				if ( (xnd.TagInfo().Info & XHTMLParser.XTagInfo.EInfo.Doctype) > 0 )
					xns.xndDoc = xnd;
				if ( (xnd.TagInfo().Info & XHTMLParser.XTagInfo.EInfo.XML) > 0 )
					xns.xndXml = xnd;
			}

			return xns;
		}

		protected XHTMLParser.XNode AugmentNode( XHTMLParser.XNode xndOrig, XHTMLParser.XNode xndNew, XHTMLParser.XTagInfo.EInfo ef )
		{
			// if there's no existing XNode, just stick the new one in
			if ( xndOrig == null )
			{
				// The node type follows the kind being altered. HTML falls through to a plain
				// XNode, but Transform never reaches here for HTML because it requires that node
				// to exist.
				XHTMLParser.XNode xndAnchor = parser.Anchor;

				switch ( ef )
				{
					case XHTMLParser.XTagInfo.EInfo.Doctype:
						xndOrig = new XHTMLParser.XDoctypeNode( parser, xndAnchor );
						break;
					case XHTMLParser.XTagInfo.EInfo.XML:
						xndOrig = new XHTMLParser.XXMLNode( parser, xndAnchor );
						break;
					default:
						xndOrig = new XHTMLParser.XNode( parser, xndAnchor );
						break;
				}
				xndOrig.Tag = xndNew.Tag;
				xndAnchor.Children.Insert( 0, xndOrig );
			}

			// Existing attributes are dropped, not merged. Each template pair is copied into a new
			// XPair, so the target does not hold the template's XPair objects.
			xndOrig.Attributes.Clear();

			foreach ( XHTMLParser.XPair xpW in xndNew.Attributes )
			{
				XHTMLParser.XPair xpNew = new XHTMLParser.XPair( xpW );
				xndOrig.Attributes.Add( xpNew );
			}

			return xndOrig;
		}
	}
}
