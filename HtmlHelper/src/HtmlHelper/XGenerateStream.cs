using System;
using System.IO;

using ZenraTra.Parsers;

namespace HtmlHelper
{
  /// <summary>
  /// This class implements an XGenerator that writes to a TextWriter.
  /// </summary>
  public class XGenerateStream : XHTMLGenerator
    {
    private   TextWriter  txtWrt;

    /// <summary>
    /// parser must not be null, since its Doctype is read before the body runs.
    /// </summary>
    public XGenerateStream
      (
      TextWriter  txtWrt,
      XHTMLParser parser
      )
      :
      this(txtWrt, parser, parser.Doctype)
      {
      this.txtWrt = txtWrt;
      }

    public XGenerateStream
      (
      TextWriter          txtWrt,
      XHTMLParser         parser,   
      XHTMLParser.EDoctype edt
      )
      :
      base(parser, edt, null)
      {
      this.txtWrt  = txtWrt;
      }

    public override void Generate()
      {
      base.Generate();
      }

    /// <summary>
    /// REQUIRED OVERRIDE -  Write this function to place Char on target.
    /// </summary>
    /// <param name="ch"> Char to place on target.</param>
    public override void PutCharBase(char ch)
      {
      // Output goes straight to the caller's writer; nothing here flushes or closes it.
      txtWrt.Write(ch);
      }

    /// <summary>
    /// REQUIRED OVERRIDE -  Write this function to place String on target.
    /// </summary>
    /// <param name="s"> String to place on target.</param>
    public override void PutStringBase(string s)
      {
      txtWrt.Write(s);
      }
    }
}
