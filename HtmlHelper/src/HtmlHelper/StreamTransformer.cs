using System.IO;
using System.Xml.XPath;

using ZenraTra.Config;
using ZenraTra.General;
using ZenraTra.Parsers;
using ZenraTra.Net;

namespace HtmlHelper
  {
  /// <summary>
  /// This class provides a Stream to XHTML Stream transformer.  Note that the
  /// intent here is not to compete with the XslCompiledTransform class, but
  /// rather be a convenient way to transform tag soup to complete XHTML or to
  /// extract its text.
  /// </summary>
  public class StreamTransformer
    {
    private TextReader txin;
    private TextWriter txout;
    private XHTMLParser.EDoctype edt;

    private bool   bReformat = true;
    private string sTab = XHTMLGenerator.TabDefault;
    private bool   bRelaxed;

    /// <summary>
    /// The Constructor - Takes the Input and Output Streams.
    /// </summary>
    /// <param name="txin"></param>
    /// <param name="txout"></param>
    public StreamTransformer
      (
      TextReader        txin,
      TextWriter        txout,
      XHTMLParser.EDoctype edt
      )
      {
      // The readers and writers are held as given and never disposed here, so the caller owns
      // them.
      this.txin  = txin;
      this.txout = txout;
      this.edt   = edt;
      }

    // Reformat.
    public bool Reformat
      {
      get { return bReformat; }
      set { bReformat = value; }
      }

    public string Tab
      {
      get { return sTab; }
      set { sTab = value; }
      }

    public bool Relaxed
      {
      get { return bRelaxed; }
      set { bRelaxed = value; }
      }

    /// <summary>
    /// Re-write the input to output with the requested changes.
    /// </summary>
    public void Transform
      (
      )
      {
      // EInfo.None skips the alteration pass, so the input is only parsed and written back out.
      Transform(XHTMLParser.XTagInfo.EInfo.None);
      }

    public void Transform
      (
      XHTMLParser.XTagInfo.EInfo  efAlter
      )
      {
      // Any alteration changes the parsed tree in place, so it must run before the generator is
      // built over the same parse.
      XParseStream p = Parse();
      if (efAlter != XHTMLParser.XTagInfo.EInfo.None)
        {
        XHTMLTransform x = new XHTMLTransform(p, efAlter);
        x.Transform();
        }
      XGenerateStream g = new XGenerateStream(txout, p);
      // With reformatting on, only the tab string is passed and the generator keeps its other
      // defaults. With it off, LineMax is also set to -1.
      if (Reformat)
        g.Tab = Tab;
      else
        {
        g.Reformat = Reformat;
        g.LineMax  = -1;
        }
      g.Generate();
      }

    private XParseStream Parse
      (
      )
      {
      XParseStream p = new XParseStream(txin);
      // The HTML doctype has to be set before Parse runs, because it decides how the parse is
      // done.
      if (this.edt == XHTMLParser.EDoctype.HTML)
        p.SetHTMLDoctype();

      // Relaxed is only ever switched on here; when the property is false, the parser keeps its
      // own default.
      if (Relaxed)
        p.Relaxed = true;
      p.Parse();
      return p;
      }

    public void ExtractText
      (
      )
      {
      XParseStream p = Parse();
      // Only the inner text below the anchor node is written; no markup is generated.
      txout.Write(p.Anchor.InnerText());
      }
    }
  }
