using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// Produce an XHTML or HTML file from an XHTMLParser.
	/// </summary>
	public class XGenerateFile : XHTMLGenerator
	{
		public static Encoding DefaultEncoding
		{
			get{return XGenerateFile.encDefault;}
			set{XGenerateFile.encDefault = value;}
		}
		private static Encoding encDefault = System.Text.Encoding.UTF8;

		private string sfnXHTML;
		private Encoding enc = XGenerateFile.encDefault;
		private TextWriter txtWrt;

		public XGenerateFile(string sfnXHTML, XHTMLParser parser)
			: this(sfnXHTML, parser, parser.Doctype)
		{
		}

		public XGenerateFile(string sfnXHTML, XHTMLParser parser, XHTMLParser.EDoctype edt)
			: this(sfnXHTML, parser, edt, encDefault)
		{
		}

		/// <summary>
		/// Encoding.GetEncoding throws for a name it does not recognise.
		/// </summary>
		public XGenerateFile(string sfnXHTML, XHTMLParser parser, XHTMLParser.EDoctype edt, string sEncoding)
			: this(sfnXHTML, parser, edt, Encoding.GetEncoding(sEncoding))
		{
		}

		/// <param name="sfnXHTML">complete output filename with path</param>
		/// <param name="parser">parser object to be used for this document; may or may not have been parsed yet.</param>
		/// <param name="enc">encoding for file</param>
		/// <param name="edt">doctype output needed</param>
		public XGenerateFile(string sfnXHTML, XHTMLParser parser, XHTMLParser.EDoctype edt, Encoding enc)
			: base (parser, edt, XGenerateFile.GetPrimaryAssemblyInfo())
		{
			this.enc = enc;
			this.sfnXHTML = sfnXHTML;
		}

		/// <summary>
		/// Encoding used for this output file
		/// </summary>
		public Encoding Encoding
		{
			get{return enc;}
			set{enc = value;}
		}


		/// <summary>
		/// Alternatively, use an encoding string as described in MSDN Encoding.GetEncoding.
		/// </summary>
		public void SetEncoding(string sEncoding)
		{
			this.enc = Encoding.GetEncoding(sEncoding);
		}

		public override void Generate()
		{
			// Opens a new file on each call and overwrites any existing one. The writer sits in a
			// field so the Put overrides can reach it while base.Generate runs.
			using ( txtWrt = new StreamWriter(sfnXHTML, false, Encoding) )
			{ 
				base.Generate();
				txtWrt.Close();
			}
			// Cleared after disposal, so PutCharBase and PutStringBase work only inside Generate.
			this.txtWrt = null;
		}

		/// <summary>
		/// Called by the base generator; txtWrt is null outside Generate.
		/// </summary>
		public override void PutCharBase(char ch)
		{
			txtWrt.Write(ch);
		}

		public override void PutStringBase(string s)
		{
			txtWrt.Write(s);
		}

		public static string GetPrimaryAssemblyInfo()
		{
			Assembly asmExe = Assembly.GetExecutingAssembly();
			AssemblyName asmnm = asmExe.GetName();
			string sName = asmnm.Name;
			return string.Format("{0}, Version {1}.{2}.{3}.{4}", 
				sName,
				asmnm.Version.Major,
				asmnm.Version.Minor,
				asmnm.Version.Build,
				asmnm.Version.Revision);
		} // GetPrimaryAssemblyInfo
	} // XGenerateFile
} // ZenraTra.Parsers
