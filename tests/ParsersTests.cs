/*
 * Covers the ZenraTra.Parsers toolkit: building a node tree from XHTML or HTML text, writing it
 * back out, rewriting nodes, converting HTML to XHTML, comparing trees, building form submissions
 * and selecting nodes. Most tests parse a string through the shared Parse helper, which
 * HtmlHelperTests also uses. Tests that write files use a temporary directory that is created per
 * test instance and deleted with everything in it in Dispose. GenerateAsIs disables reformatting
 * and the trailing trademark comment so written text can be compared exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZenraTra.Parsers;

namespace SiteVerify.Tests
{
	/// <summary>
	/// ZenraTra.Parsers: parse, generate, transform and compare XHTML.
	/// </summary>
	public class ParsersTests : IDisposable
	{
		/// <summary>
		/// One strict document with a declaration, a DOCTYPE with a system URI, a lang attribute,
		/// an entity, style and script blocks, a comment and a self-closed br; several tests check
		/// these pieces individually.
		/// </summary>
		internal const string sXhtml =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\n" +
			"<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"en\">\n" +
			"<head><title>Tom &amp; Jerry</title><style type=\"text/css\">p { color: red; }</style>" +
			"<script type=\"text/javascript\">var x = 1 &lt; 2;</script></head>\n" +
			"<body><!-- a note --><p class=\"first\">Hello <b>bold</b> world</p>\n<p>Second<br />line</p></body>\n</html>\n";

		/// <summary>
		/// A unique name per instance keeps parallel tests from sharing files.
		/// </summary>
		private readonly string sDir = Path.Combine(Path.GetTempPath(), "zp-" + Guid.NewGuid().ToString("N"));

		public ParsersTests()
		{
			Directory.CreateDirectory(sDir);
		}

		public void Dispose()
		{
			Directory.Delete(sDir, true);
		}

		internal static XParseStream Parse(string sText, bool bRelaxed = false)
		{
			XParseStream xps = new XParseStream(new StringReader(sText));
			xps.Relaxed = bRelaxed;
			xps.Parse();
			return xps;
		}

		private static string[] ElementTags(IEnumerable<XHTMLParser.XNode> nodes)
		{
			// Drops only text nodes, so the comment still appears under its tag "!--" next to the
			// element tags.
			return nodes.Where(x => x.GetType() != typeof(XHTMLParser.XText)).Select(x => x.Tag).ToArray();
		}

		/// <summary>
		/// Writes the tree to sOut as it was read (no reformatting, no trademark comment) and returns the text.
		/// </summary>
		private static string GenerateAsIs(XParseStream xps, string sOut)
		{
			XGenerateFile gen = new XGenerateFile(sOut, xps);
			gen.PutTrademark = false;
			gen.Reformat = false;
			gen.Generate();
			return File.ReadAllText(sOut);
		}

		private class StringHtmlParser : HTMLParser
		{
			private readonly TextReader txrdr;

			public StringHtmlParser(string s)
			{
				txrdr = new StringReader(s);
			}

			/// <summary>
			/// Feeds the base HTMLParser one character at a time from the string; TextReader.Read
			/// gives -1 at the end of input.
			/// </summary>
			public override int GetNextCharBase()
			{
				return txrdr.Read();
			}
		}

		[Fact]
		public void ParseBuildsTheTreeFromAReaderOrAFile()
		{
			string sPath = Path.Combine(sDir, "page.xhtml");
			File.WriteAllText(sPath, sXhtml);
			// The file-based stream is built without being parsed, so the loop parses it itself,
			// telling the two apart by FileName.
			foreach (XParseStream xps in new[] { Parse(sXhtml), new XParseStream(sPath) })
			{
				if (xps.FileName != null)
				{
					xps.Parse();
				}
				Assert.Equal(XHTMLParser.EDoctype.XHTML, xps.Doctype);
				Assert.Equal("1.0", xps.DoctypeVersion);
				Assert.Equal("en", xps.DoctypeLanguage);
				Assert.Equal("http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", xps.DoctypeUri);
				Assert.Equal("\"-//W3C//DTD XHTML 1.0 Strict//EN\"", xps.DoctypeNode.PublicID);
				Assert.Equal(2, xps.CountByTag("p"));
				// The upper-case name still finds the lower-case class attribute, so attribute
				// lookup ignores case.
				Assert.Equal("first", xps.CollectByTag("p")[0].FindAttribute("CLASS").Value);
				Assert.Equal(new[] { "?xml", "!DOCTYPE", "html", "head", "title", "style", "script", "body", "!--", "p", "b", "p", "br" },
					ElementTags(xps));
				string sText = xps.InnerText();
				Assert.Contains("Tom & Jerry", sText);
				Assert.Contains("Hello", sText);
				Assert.Contains("bold", sText);
				Assert.DoesNotContain("color", sText);
				// Inner text takes decoded body and title text but leaves out style, script and
				// comment contents.
				Assert.DoesNotContain("var x", sText);
				Assert.DoesNotContain("a note", sText);
			}
			// An end tag with a space before the closing bracket is accepted.
			Assert.Equal(1, Parse("<div><p>x</p ></div>").CountByTag("p"));
		}

		[Fact]
		public void UnclosedTagFailsStrictParsingAndIsClosedWhenRelaxed()
		{
			const string sBroken = "<html>\n<body><p>open paragraph\n</body></html>";
			StringReader rdr = new StringReader(sBroken);
			XHTMLParserException ex = Assert.Throws<XHTMLParserException>(() => new XParseStream(rdr).Parse());
			Assert.Contains("(line 2, char", ex.Message);
			Assert.Equal(1, ex.LineNumber);
			Assert.NotNull(ex.Parser);
			// The parser disposes the reader it was given even when parsing fails.
			Assert.Throws<ObjectDisposedException>(() => rdr.Peek());

			XParseStream xps = Parse(sBroken, true);
			XHTMLParser.XNode xndP = xps.CollectByTag("p")[0];
			// Relaxed parsing closes the open p at the enclosing end tag, keeps it under body and
			// marks it Dangling.
			Assert.True(xndP.Dangling);
			Assert.Equal("body", xndP.Parent.Tag);

			XParseStream xpsHtml = new XParseStream(new StringReader(sBroken));
			// Under HTML rules the unclosed p is allowed, so the same text parses without
			// relaxation.
			xpsHtml.SetHTMLDoctype();
			xpsHtml.Parse();
			Assert.True(xpsHtml.IsHTML);
			Assert.Equal(1, xpsHtml.CountByTag("p"));
		}

		[Fact]
		public void HtmlParserRefusesAnXhtmlDoctype()
		{
			StringHtmlParser html = new StringHtmlParser(
				"<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">\n<html><body><p>one<p>two</body></html>");
			html.Parse();
			Assert.Equal(XHTMLParser.EDoctype.HTML, html.Doctype);
			// The first p is closed implicitly when the second opens, giving two paragraphs.
			Assert.Equal(2, html.CountByTag("p"));

			StringHtmlParser xhtml = new StringHtmlParser(sXhtml);
			Assert.Contains("DOCTYPE invalid for HTML", Assert.Throws<XHTMLParserException>(() => xhtml.Parse()).Message);
		}

		[Fact]
		public void GenerateWritesAFileThatParsesToAnEqualTree()
		{
			XParseStream xps = Parse(sXhtml);
			string sOut = Path.Combine(sDir, "out.xhtml");
			string sText = GenerateAsIs(xps, sOut);
			XParseStream xpsBack = new XParseStream(sOut);
			xpsBack.Parse();
			XParseTreeComparer cmp = new XParseTreeComparer(xps, xpsBack);
			cmp.IgnoreWhitespace = true;
			// IgnoreWhitespace is needed to compare the original tree with the one read back from
			// the generated file.
			Assert.True(cmp.Compare());
			Assert.DoesNotContain("Processed by", sText);

			new XGenerateFile(sOut, Parse(sXhtml.TrimEnd())).Generate();
			// By default Generate adds a comment at the end of the file naming the library and its
			// version.
			Assert.Matches(@"<!--Processed by ZenraTra\.Parsers, Version [\d.]+-->\s*$", File.ReadAllText(sOut));

			const string sSpaced = "<div>\n  some   spaced\n\ttext <i>here</i>\n</div>";
			// With reformatting off, spaces, tabs and newlines inside text are written back
			// exactly.
			Assert.Equal(sSpaced, GenerateAsIs(Parse(sSpaced), sOut));
		}

		[Fact]
		public void ReplaceSelfPutsANewNodeInPlaceWithTheOldContents()
		{
			XParseStream xps = Parse("<div>\n<p class=\"first\">Hello <b>bold</b> world</p>\n</div>");
			XHTMLParser.XNode xndP = xps.CollectByTag("p")[0];
			XHTMLParser.XNode xndNew = xndP.ReplaceSelf("section");
			// Children[0] is the newline text node, so the replacement sits at index 1, where the
			// old p was.
			Assert.Same(xndNew, xps.CollectByTag("div")[0].Children[1]);
			Assert.All(xndNew.Children, x => Assert.Same(xndNew, x.Parent));
			Assert.Equal("first", xndNew.FindAttribute("class").Value);
			// The new node takes over the old node's children, attributes and line number.
			Assert.Equal(xndP.LineNumber, xndNew.LineNumber);
			string sOut = Path.Combine(sDir, "out.xhtml");
			Assert.Equal("<div>\n<section class=\"first\">Hello <b>bold</b> world</section>\n</div>", GenerateAsIs(xps, sOut));

			XParseStream xpsHtml = new XParseStream(new StringReader("<p>one<i></i></p>"));
			xpsHtml.SetHTMLDoctype();
			xpsHtml.Parse();
			xpsHtml.CollectByTag("i")[0].ReplaceSelf("em");
			// In an HTML tree the empty element keeps a separate end tag rather than becoming
			// self-closed.
			Assert.Equal("<p>one<em></em></p>", GenerateAsIs(xpsHtml, sOut));
		}

		[Fact]
		public void XStringKnowsWhetherItIsInsideAQuotation()
		{
			XHTMLParser.XString xs = new XHTMLParser.XString();
			xs.Append("title=\"it's here\"");
			// The apostrophe sits inside double quotes, which are closed, so the string is not
			// inside a quotation.
			Assert.False(xs.InQuotation());
			xs.Append(" alt='say \"hi");
			// The single quote opened by alt is still open; the double quote inside it does not
			// close it.
			Assert.True(xs.InQuotation());
		}

		[Fact]
		public void TransformGivesAnHtmlPageTheXhtmlDeclarations()
		{
			XParseStream xps = new XParseStream(new StringReader("<html><head><title>t</title></head><body><p>x</p></body></html>"));
			xps.SetHTMLDoctype();
			xps.Parse();
			new XHTMLTransform(xps, XHTMLParser.XTagInfo.EInfo.XML | XHTMLParser.XTagInfo.EInfo.Doctype | XHTMLParser.XTagInfo.EInfo.HTML).Transform();
			Assert.Equal(XHTMLParser.EDoctype.XHTML, xps.Doctype);
			// The declaration and DOCTYPE are inserted before html, and the tree's Doctype
			// switches to XHTML.
			Assert.Equal(new[] { "?xml", "!DOCTYPE", "html" }, xps.Anchor.Children.Take(3).Select(x => x.Tag).ToArray());
			Assert.Equal("http://www.w3.org/1999/xhtml", xps.CollectByTag("html")[0].FindAttribute("xmlns").Value);

			XParseStream xpsNoHtml = Parse("<div>no html element</div>");
			// A tree without an html element cannot be given the declarations, and Transform
			// throws.
			Assert.Throws<ApplicationException>(() => new XHTMLTransform(xpsNoHtml, XHTMLParser.XTagInfo.EInfo.Doctype).Transform());
		}

		[Fact]
		public void CompareCountsDifferences()
		{
			XParseTreeComparer cmp = new XParseTreeComparer(
				Parse("<div id=\"a\"><p>one</p><p>two</p><i>x</i></div>"),
				Parse("<div id=\"b\"><p>one</p><p>2</p></div>"));
			Assert.False(cmp.Compare());
			// Three differences: the id values, the second p's text, and the extra i element.
			Assert.Equal(3, cmp.Errors);
			cmp.ErrorLimit = 2;
			// With the limit set to 2, the third difference makes Compare throw instead of
			// returning false.
			Assert.Throws<XHTMLParserException>(() => cmp.Compare());

			XParseTreeComparer cmpWhite = new XParseTreeComparer(Parse("<div><p>one two</p></div>"), Parse("<div><p> one\ttwo </p>\n</div>"));
			Assert.False(cmpWhite.Compare());
			cmpWhite.IgnoreWhitespace = true;
			Assert.True(cmpWhite.Compare());
		}

		[Fact]
		public void ResponderBuildsTheFormData()
		{
			XParseStream xps = Parse(
				"<html><body><form method=\"post\" action=\"/login\"><input type=\"text\" name=\"user\" value=\"a b\" />" +
				"<input type=\"checkbox\" name=\"keep\" /><input type=\"PASSWORD\" name=\"pw\" value=\"x&amp;y\" />" +
				"<input type=\"hidden\" name=\"h\" value=\"1\" /></form></body></html>");
			HTTPResponder rsp = new HTTPResponder(xps);
			bool bPost;
			string sAction, sData, sEncoding;
			byte[] abData;
			Assert.True(rsp.Response(Encoding.ASCII, out bPost, out sAction, out sData, out sEncoding, out abData));
			Assert.True(bPost);
			Assert.Equal("/login", sAction);
			// Spaces become '+', the unchecked checkbox is left out, and the type match ignores
			// case. The password value is encoded as written, entity text included, so "&amp;"
			// becomes %26amp%3b.
			Assert.Equal("user=a+b&pw=x%26amp%3by&h=1", sData);
			Assert.Equal(Encoding.ASCII.GetBytes(sData), abData);
			Assert.Equal(HTTPResponder.EInputType.password, HTTPResponder.GetInputType("Password"));
			// "Password" matches ignoring case; "email" is not one of the known types and comes
			// back as button.
			Assert.Equal(HTTPResponder.EInputType.button, HTTPResponder.GetInputType("email"));

			Assert.False(new HTTPResponder(Parse("<p>no form</p>")).Response(Encoding.ASCII, out bPost, out sAction, out sData, out sEncoding, out abData));
			// The form has no method and is sent as GET. The input without a type is still
			// submitted, while the named submit input is left out of the data.
			HTTPResponder rspGet = new HTTPResponder(Parse("<form action=\"q\"><input type=\"text\" name=\"s\" value=\"v\" />" +
				"<input name=\"t\" value=\"w\" /><input type=\"submit\" name=\"go\" /></form>"));
			Assert.True(rspGet.Response(Encoding.ASCII, out bPost, out sAction, out sData, out sEncoding, out abData));
			Assert.False(bPost);
			Assert.Equal("s=v&t=w", sData);
			HTTPResponder rspMulti = new HTTPResponder(Parse("<form action=\"u\" enctype=\"multipart/form-data\"></form>"));
			// Multipart form encoding is not supported and throws.
			Assert.Throws<NotImplementedException>(() => rspMulti.Response(Encoding.ASCII, out bPost, out sAction, out sData, out sEncoding, out abData));
		}

		[Fact]
		public void ChooserReturnsMatchingNodesAndAttributes()
		{
			XParseStream xps = Parse("<div><a href=\"1\" title=\"one\">1</a><span><A HREF=\"2\">2</A></span><a name=\"n\">3</a></div>", true);
			// The A element matches "a" despite its case. Each choice holds one attribute slot per
			// requested name, in request order, and the slot is null when the element lacks that
			// attribute.
			XNodeChooser.ChoiceList lst = XNodeChooser.ChooseByTag(xps, "a", new[] { "title", "href" });
			Assert.Equal(3, lst.Count);
			Assert.Equal("one", lst[0].axp[0].Value);
			Assert.Equal("1", lst[0].axp[1].Value);
			Assert.Null(lst[1].axp[0]);
			Assert.Equal("2", lst[1].axp[1].Value);
			Assert.Null(lst[2].axp[1]);

			// Accept returns span and does not look inside it, so the a element within span is not
			// chosen, and Descend adds nothing itself.
			XNodeChooser.ChoiceList lstTop = XNodeChooser.Choose(xps.Anchor,
				x => x.Tag == "span" ? XNodeChooser.EChooser.Accept : XNodeChooser.EChooser.Descend, new[] { "href" });
			Assert.Single(lstTop);
			Assert.Equal("span", lstTop[0].xnd.Tag);
			// Two requested attribute names that differ only in case are refused.
			Assert.Throws<XHTMLParserException>(() => XNodeChooser.ChooseByTag(xps, "a", new[] { "href", "HREF" }));
		}
	}
}
