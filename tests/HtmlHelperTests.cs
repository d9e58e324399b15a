/*
 * Exercises the link crawler, the URL exclusion rules, the stream transformer and the DTD-checking
 * parser against a small site served locally by LocalSite. Each test gets a fresh instance, so the
 * constructor's page set and the listener exist for one test only and are closed in Dispose. The
 * crawl tests start at /site/ and poll until the checker reports it is exhausted, then inspect the
 * registered items, link pairs and summary counts. The transformer and validator tests work on
 * in-memory strings and reuse ParsersTests.Parse to check that the output really parses as strict
 * XHTML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Serialization;
using HtmlHelper;
using Xunit;
using ZenraTra.Parsers;
using XLinkItem = HtmlHelper.XLinkChecker.XLinkItem;

namespace SiteVerify.Tests
{
	/// <summary>
	/// HtmlHelper: link crawler, exclusions, stream transformer, DTD validation.
	/// </summary>
	public class HtmlHelperTests : IDisposable
	{
		private readonly LocalSite site = new LocalSite();

		public HtmlHelperTests()
		{
			// The index reaches six same-site targets (refresh via the meta tag, page2, missing,
			// image, page3 with a fragment, and outside.html at the server root) plus a mailto
			// link that the crawl tests expect never to become an item.
			site.Pages["/site/"] = "<html><head><title>Index</title><meta http-equiv=\"refresh\" content=\"30; url=refresh.html?a=1\"></head>" +
				"<body><p>Welcome home</p><a href=\"page2.html\">two</a> <a href=\"missing.html\">gone</a> <img src=\"image.png\">" +
				"<a href=\"sub/page3.html#top\">three</a> <a href=\"" + site.Root + "outside.html\">out</a> <a href=\"mailto:x@example.com\">mail</a></body></html>";
			site.Pages["/site/page2.html"] = "<html><body><p>Page two</p><a href=\"sub/page3.html\">three</a><a href=\"/site/\">home</a></body></html>";
			site.Pages["/site/sub/page3.html"] = "<html><body><a href=\"../page2.html\">back</a></body></html>";
			site.Pages["/site/refresh.html"] = "<html><body>refreshed</body></html>";
			site.Pages["/site/image.png"] = "PNG";
			// Lives outside /site/, so its link to /never.html is only followed when LimitToURL is
			// turned off.
			site.Pages["/outside.html"] = "<html><body><a href=\"/never.html\">never</a></body></html>";
		}

		public void Dispose()
		{
			site.Dispose();
		}

		/// <summary>
		/// Starts a crawl, lets the caller set options before Start, then polls every 20 ms until
		/// the checker is exhausted. It fails after 30 seconds or if any worker recorded an
		/// exception, so every caller receives a finished, error-free crawl.
		/// </summary>
		internal static XLinkChecker Crawl(string sStart, Action<XLinkChecker> setup)
		{
			XLinkChecker xlc = new XLinkChecker(new Uri(sStart), 2);
			if (setup != null)
			{
				setup(xlc);
			}
			Assert.True(xlc.Start());
			Stopwatch sw = Stopwatch.StartNew();
			while (!xlc.Exhausted())
			{
				Assert.True(sw.ElapsedMilliseconds < 30000, "crawl did not end");
				Thread.Sleep(20);
			}
			Assert.Equal(0, xlc.WorkerProcessingExceptions());
			return xlc;
		}

		private Dictionary<string, XLinkItem> Items(XLinkChecker xlc)
		{
			// Keys items by path alone, so the query on refresh.html is dropped from the key.
			// ToDictionary throws on a duplicate path, which makes a double registration fail the
			// calling test.
			return xlc.Results.ItemList(XLinkItem.EType.Any).ToDictionary(x => x.Address.AbsolutePath);
		}

		[Fact]
		public void CrawlFindsEveryTargetOnce()
		{
			XLinkChecker xlc = Crawl(site.Root + "site/", null);
			Dictionary<string, XLinkItem> items = Items(xlc);
			Assert.Equal(new[] { "/outside.html", "/site/", "/site/image.png", "/site/missing.html", "/site/page2.html", "/site/refresh.html", "/site/sub/page3.html" },
				items.Keys.OrderBy(s => s, StringComparer.Ordinal).ToArray());

			// Root pairs are left out. That leaves six links from the index (refresh, page2,
			// missing, image, page3, outside), two from page2 and one from page3, nine in all.
			string[] asPairs = xlc.Results.SortedPairCollection(false).Where(p => !p.Root)
				.Select(p => p.LinkFrom.Address.AbsolutePath + ">" + p.LinkTo.Address.AbsolutePath).ToArray();
			Assert.Equal(9, asPairs.Length);
			Assert.Contains("/site/>/site/refresh.html", asPairs);
			Assert.Equal("?a=1", items["/site/refresh.html"].Address.Query);
			Assert.Contains("/site/page2.html>/site/", asPairs);
			Assert.Contains("/site/sub/page3.html>/site/page2.html", asPairs);

			XLinkItem xliMissing = items["/site/missing.html"];
			Assert.Equal(HttpStatusCode.NotFound, xliMissing.StatusCode);
			Assert.False(xliMissing.Verified);
			Assert.True((xliMissing.Status & XLinkItem.EStatus.AccessFailure) != 0);
			Assert.NotNull(xliMissing.Exception);

			XLinkItem xliImage = items["/site/image.png"];
			Assert.Equal(XLinkItem.EType.MimeItem, xliImage.ItemType);
			Assert.Equal(3, xliImage.ContentLength);
			Assert.False(xliImage.Parsed);
			Assert.True(items["/site/page2.html"].Parsed);
			Assert.Equal("utf-8", items["/site/page2.html"].CharacterSet);
			Assert.Equal(XLinkItem.EType.WebPage, items["/site/"].ItemType);
			// Lists the pages that link to page2 (the index and page3), in the order the assertion
			// expects.
			Assert.Equal(new[] { "/site/", "/site/sub/page3.html" },
				xlc.Results.ItemLinkageList(items["/site/page2.html"], true, false).Select(x => x.Address.AbsolutePath).ToArray());
			Assert.Equal(new[] { "/site/", "/site/sub/page3.html" },
				xlc.Results.PairLinkageList(items["/site/page2.html"], true).Select(p => p.LinkFrom.Address.AbsolutePath).ToArray());

			XLinkChecker.XResultSummary xrs = xlc.Results.Summary();
			// Registrations count all seven items; only missing.html fails verification, and the
			// four parsed pages are the index, page2, page3 and refresh.html. outside.html is
			// verified but not parsed while the crawl is limited to the start URL.
			Assert.Equal(7, xrs.cRegistrations);
			Assert.Equal(6, xrs.cVerified);
			Assert.Equal(0, xrs.cExcluded);
			Assert.Equal(4, xrs.cPagesParsed);
			Assert.False(xrs.Success);
			// Text stays null because PreserveText was not set for this crawl.
			Assert.Null(items["/site/"].Text);
		}

		[Fact]
		public void CrawlOptionsLimitToUrlFoldCaseAndPreserveText()
		{
			// limited: the outside page is verified but not fetched or parsed
			XLinkChecker xlc = Crawl(site.Root + "site/", x => x.PreserveText = true);
			XLinkItem xliOutside = Items(xlc)["/outside.html"];
			Assert.True(xliOutside.Verified);
			Assert.False(xliOutside.Parsed);
			// LocalSite counted no request for /never.html, which shows that outside.html was
			// never parsed for links.
			Assert.Equal(0, site.Hits("/never.html"));
			Assert.Contains("Welcome home", Items(xlc)["/site/"].Text);

			XLinkChecker xlcFree = Crawl(site.Root + "site/", x => x.LimitToURL = false);
			Assert.True(Items(xlcFree)["/outside.html"].Parsed);
			Assert.Equal(HttpStatusCode.NotFound, Items(xlcFree)["/never.html"].StatusCode);

			site.Pages["/f/"] = "<html><body><a href=\"Page.html\">1</a><a href=\"page.html\">2</a></body></html>";
			site.Pages["/f/page.html"] = "<html><body>p</body></html>";
			// The two links differ only in case. Without folding, Page.html and page.html register
			// separately beside /f/, giving three items; with folding they merge into two.
			// LocalSite's case-insensitive page table serves both spellings.
			Assert.Equal(3, Crawl(site.Root + "f/", x => x.FoldCase = false).Results.Registrations);
			Assert.Equal(2, Crawl(site.Root + "f/", x => x.FoldCase = true).Results.Registrations);
		}

		[Fact]
		public void ExcludedLinksAreMarkedAndNotFetched()
		{
			ExclusionItemList lst = new ExclusionItemList();
			lst.Add(new ExclusionItem("nothing-here", ExclusionItem.EType.Normal));
			lst.Add(new ExclusionItem("sub", ExclusionItem.EType.Normal));
			XLinkChecker xlc = Crawl(site.Root + "site/", x => x.SetExclusions(lst));
			XLinkItem xliPage3 = Items(xlc)["/site/sub/page3.html"];
			Assert.True(xliPage3.Excluded);
			// The "sub" entry sits at index 1 of the list, after "nothing-here", and that is the
			// value the assertion expects.
			Assert.Equal(1, xliPage3.ExcludedByEntry);
			// An excluded link is recorded but never requested from the server.
			Assert.Equal(0, site.Hits("/site/sub/page3.html"));
			Assert.Equal(1, xlc.Results.Summary().cExcluded);
		}

		[Fact]
		public void ExclusionItemRules()
		{
			Uri uriBase = new Uri("http://host.test/site/");
			// A relative pattern resolves against the base URI and matches whole path segments.
			// "sub" covers /site/sub and everything below it, but not /site/subway.html. Case is
			// only ignored when the last argument is true.
			ExclusionItem xiRel = new ExclusionItem("sub", ExclusionItem.EType.Normal);
			Assert.True(xiRel.IsExcluded(uriBase, new Uri("http://host.test/site/sub"), false));
			Assert.True(xiRel.IsExcluded(uriBase, new Uri("http://host.test/site/sub/a.html"), false));
			Assert.False(xiRel.IsExcluded(uriBase, new Uri("http://host.test/site/subway.html"), false));
			Assert.False(xiRel.IsExcluded(uriBase, new Uri("http://host.test/site/SUB/a.html"), false));
			Assert.True(xiRel.IsExcluded(uriBase, new Uri("http://host.test/site/SUB/a.html"), true));
			// A pattern starting with a slash resolves from the host root, and an absolute URL is
			// compared as given, even on another host.
			ExclusionItem xiRooted = new ExclusionItem("/other", ExclusionItem.EType.Normal);
			Assert.True(xiRooted.IsExcluded(uriBase, new Uri("http://host.test/other/x"), false));
			ExclusionItem xiAbs = new ExclusionItem("http://elsewhere.test/a", ExclusionItem.EType.Normal);
			Assert.True(xiAbs.IsExcluded(uriBase, new Uri("http://elsewhere.test/a/b"), false));

			// A regular expression is matched against the URL and is case-sensitive unless folding
			// is requested.
			ExclusionItem xiRe = new ExclusionItem(@"page\d\.html$", ExclusionItem.EType.RegExp);
			Assert.True(xiRe.IsExcluded(uriBase, new Uri("http://host.test/site/page2.html"), false));
			Assert.False(xiRe.IsExcluded(uriBase, new Uri("http://host.test/site/PAGE2.HTML"), false));
			Assert.True(xiRe.IsExcluded(uriBase, new Uri("http://host.test/site/PAGE2.HTML"), true));

			string sError;
			Assert.True(xiRe.Valid(out sError));
			// Three inputs are rejected: an empty pattern, a regular expression that fails to
			// compile (with the reason returned in sError), and the Max enum value used as a type.
			Assert.False(new ExclusionItem("", ExclusionItem.EType.Normal).Valid(out sError));
			Assert.False(new ExclusionItem("page(", ExclusionItem.EType.RegExp).Valid(out sError));
			Assert.NotNull(sError);
			Assert.False(new ExclusionItem("x", ExclusionItem.EType.Max).Valid(out sError));
		}

		[Fact]
		public void ExclusionDictionarySurvivesXmlSerialization()
		{
			ExclusionDictionary dict = new ExclusionDictionary();
			ExclusionItemList lst = new ExclusionItemList();
			lst.Add(new ExclusionItem("sub", ExclusionItem.EType.Normal));
			lst.Add(new ExclusionItem("a.*b", ExclusionItem.EType.RegExp));
			// The empty list checks that a key with no entries still survives the round trip.
			dict["http://host.test/"] = lst;
			dict["http://empty.test/"] = new ExclusionItemList();
			XmlSerializer xs = new XmlSerializer(typeof(ExclusionDictionary));
			StringWriter sw = new StringWriter();
			xs.Serialize(sw, dict);
			ExclusionDictionary back = (ExclusionDictionary)xs.Deserialize(new StringReader(sw.ToString()));
			Assert.Equal(2, back.Count);
			Assert.Empty(back["http://empty.test/"]);
			// ToString renders each entry as its type followed by the quoted pattern, which shows
			// that both type and pattern survived.
			Assert.Equal(new[] { "Normal 'sub'", "RegExp 'a.*b'" }, back["http://host.test/"].Select(x => x.ToString()).ToArray());
		}

		/// <summary>
		/// Tag soup: p and b are never closed, and br and img are written without self-closing
		/// slashes.
		/// </summary>
		private const string sSoup = "<html><head><title>T</title></head><body><p>one &amp; <b>two<p>three<br><img src=x.png></body></html>";

		private static string Transform(bool bReformat, XHTMLParser.XTagInfo.EInfo eAlter)
		{
			StringWriter sw = new StringWriter();
			StreamTransformer st = new StreamTransformer(new StringReader(sSoup), sw, XHTMLParser.EDoctype.HTML);
			st.Relaxed = true;
			st.Reformat = bReformat;
			st.Transform(eAlter);
			return sw.ToString();
		}

		[Fact]
		public void TransformerMakesTagSoupWellFormed()
		{
			// The three flags together ask for an XML declaration, an XHTML DOCTYPE and
			// html-element attributes. The output must then pass the strict parser, which rejects
			// any unclosed element.
			const XHTMLParser.XTagInfo.EInfo eXhtml = XHTMLParser.XTagInfo.EInfo.XML | XHTMLParser.XTagInfo.EInfo.Doctype | XHTMLParser.XTagInfo.EInfo.HTML;
			foreach (bool bReformat in new[] { true, false })
			{
				string sOut = Transform(bReformat, eXhtml);
				Assert.StartsWith("<?xml", sOut.TrimStart());
				// Reformatting alone decides whether the trimmed output contains line breaks.
				Assert.Equal(bReformat, sOut.Trim().Contains("\n"));
				XParseStream xps = ParsersTests.Parse(sOut);    // strict XHTML: every element closed
				Assert.Equal(XHTMLParser.EDoctype.XHTML, xps.Doctype);
				// Both p elements survive and b still holds "two", so the implicit closes were
				// placed where HTML would put them.
				Assert.Equal(2, xps.CountByTag("p"));
				Assert.Equal("two", xps.CollectByTag("b")[0].InnerText().Trim());
			}
			string sHtml = Transform(false, XHTMLParser.XTagInfo.EInfo.None);
			// With no alterations the soup is copied unchanged and therefore still fails strict
			// parsing.
			Assert.Contains("<p>one &amp; <b>two<p>three<br>", sHtml);
			Assert.Throws<XHTMLParserException>(() => ParsersTests.Parse(sHtml));

			StringWriter swText = new StringWriter();
			StreamTransformer stText = new StreamTransformer(new StringReader(sSoup), swText, XHTMLParser.EDoctype.HTML);
			stText.ExtractText();
			// Runs of spaces are collapsed before comparing. What remains is the title followed by
			// the body text, with &amp; decoded to &.
			Assert.Equal("T one & two three", string.Join(" ", swText.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
		}

		private class LoggingValidator : XValidatingParser
		{
			public readonly List<string> Errors = new List<string>();

			public LoggingValidator(string sText)
				: base(new StringReader(sText))
			{
			}

			public override void Log(EError eerr, XHTMLParser.XNode xnd, XHTMLParser.XPair xpAttr, string sMsg, bool bError)
			{
				// Records one line per reported problem as the error kind, the tag and, when
				// present, the attribute, so tests can compare whole reports as string arrays.
				Errors.Add(string.Format("{0} {1}{2}", eerr, xnd.Tag, xpAttr == null ? "" : " " + xpAttr.Attribute));
			}
		}

		private static List<string> Validate(string sDoc, string sOverride, bool bRelaxed)
		{
			LoggingValidator lv = new LoggingValidator(sDoc);
			// Both settings must be applied before Parse, which is where the DTD is loaded and
			// checked.
			lv.DtdUriOverride = sOverride;
			lv.Relaxed = bRelaxed;
			lv.Parse();
			Assert.NotNull(lv.Dtd);
			return lv.Errors;
		}

		[Fact]
		public void ValidatorReportsWhatTheDtdForbids()
		{
			string sDtd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "small.dtd");
			string sHead = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"{0}\">\n<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>t</title></head>";
			string sValid = "<body><div class=\"a\"><p>x <b>y</b></p></div></body></html>";
			string sInvalid = "<body><div class=\"a\" class=\"b\"><p align=\"left\">x</p></div><blink><b>z</b></blink><title>u</title></body></html>";

			Assert.Empty(Validate(string.Format(sHead, sDtd) + sValid, null, false));
			// The order follows the validator's reports for the invalid body: the p attribute, the
			// duplicate class on div, then b inside the undefined blink, blink itself, and title
			// in the body.
			Assert.Equal(new[] { "InvalidAttribute p align", "DuplicateAttribute div class", "ParentUndefinedInDTD b", "ContentNotAllowed b", "UndefinedInDTD blink", "ContentNotAllowed title" },
				Validate(string.Format(sHead, sDtd) + sInvalid, null, false));
			// The DOCTYPE names an unreachable URI; the override makes the validator load the
			// local file instead, so the same valid body passes.
			Assert.Empty(Validate(string.Format(sHead, "http://dtd.invalid/none.dtd") + sValid, "file://" + sDtd, false));
		}

		[Fact]
		public void ValidatorUsesTheEmbeddedHtmlDtd()
		{
			string sDoc = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\">\n" +
				"<html><head><title>t</title><meta name=\"a\" content=\"b\" /></head><body>" +
				"<div class=\"c\"><b>bold</div><p bogus=\"1\">para<table><tr><td>cell</td></tr></table></body></html>";
			// The DOCTYPE gives no system URI, so the validator must use the HTML DTD carried in
			// its own assembly. Relaxed mode lets the unclosed b be reported as NoEndTag instead
			// of stopping the parse.
			Assert.Equal(new[] { "NoEndTag b", "InvalidAttribute p bogus" }, Validate(sDoc, null, true));
		}
	}
}
