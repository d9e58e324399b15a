using System.IO;
using System.Text;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// XHTML and untagged HTML parser from a TextReader
	/// XParseStream: Provides XHTMLParser.XNode access to an XHTML/HTML stream
	/// Designed as a reusable parser object.
	/// </summary>
	public class XParseStream : XHTMLParser
	{
		/// <summary>
		/// Instances copy this value when they are constructed, so changing it later affects only
		/// parsers built afterwards.
		/// </summary>
		public static Encoding DefaultEncoding
		{
			get{return XParseStream.encDefault;}
			set{XParseStream.encDefault = value;}
		}
		private static Encoding encDefault = Encoding.UTF8;

		private string sfnXHTML = null;
		/// <summary>
		/// The file constructors overwrite this and the TextReader constructor sets it to null, so
		/// this initializer only gives the starting value.
		/// </summary>
		private Encoding enc = XParseStream.encDefault; // file encoding or null for other streams
		private TextReader txrdr = null;

		public XParseStream(TextReader txrdr)
		{
			this.txrdr = txrdr;
			this.enc = null; // determined by text reader
		}

		public XParseStream(string sfnXHTML, Encoding enc)
		{
			this.sfnXHTML = sfnXHTML;
			this.enc = enc;
			// The file is opened here, so a missing file or an unsupported encoding fails at
			// construction rather than in Parse.
			this.txrdr = new StreamReader(this.sfnXHTML, this.enc);
		}

		public XParseStream(string sfnXHTML, string sInputEncoding)
			: this(sfnXHTML, Encoding.GetEncoding(sInputEncoding))
		{
		}

		public XParseStream(string sfnXHTML)
			: this(sfnXHTML, XParseStream.encDefault)
		{
		}

		/// <summary>
		/// Encoding of the internet file; null if not a file input
		/// </summary>
		public Encoding Encoding
		{
			get{return enc;}
			set{enc = value;}
		}

		/// <summary>
		/// encoded name for the input stream's encoding
		/// </summary>
		public void SetEncoding(string sEncoding)
		{
			this.enc = Encoding.GetEncoding(sEncoding);
		}

		/// <summary>
		/// The reader is closed and dropped even when parsing throws, so each instance parses only
		/// once; a second Parse has no reader.
		/// </summary>
		public override void Parse()
		{
			try
			{
				base.Parse ();
			}
			finally
			{
				this.txrdr.Close();
				this.txrdr.Dispose();
				this.txrdr = null;
			}
		}

		public string FileName
		{
			get{return sfnXHTML;}
		}

		public override int GetNextCharBase()
		{
			int ch = txrdr.Read();
			if (ch < 0)
				ch = -1; // normalize
			return ch;
		}

		public void SetHTMLDoctype()
		{
			Doctype = EDoctype.HTML;
			DoctypeVersion = "4.01";
		}
	} // XParseStream
} // ZenraTra.Parsers
