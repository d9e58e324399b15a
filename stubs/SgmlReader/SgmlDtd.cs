// Replacement for the SgmlReader library, written for this project from its callers
// (HtmlHelper.XValidatingParser); the real package is not served by a registry here.
// Only the members that the project calls are present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Sgml
{
	/// <summary>
	/// A DTD read from SGML (HTML 4) or XML (XHTML) declarations: its elements, their
	/// content models, omission flags and attributes.
	/// </summary>
	public class SgmlDtd
	{
		private Dictionary<string, ElementDecl> dictElements = new Dictionary<string, ElementDecl>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, Dictionary<string, AttDef>> dictAttLists = new Dictionary<string, Dictionary<string, AttDef>>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, string> dictEntities = new Dictionary<string, string>();
		private Dictionary<string, string> dictExternal = new Dictionary<string, string>();
		private Uri uriBase;
		private string sProxy;

		private SgmlDtd(string sName, Uri uriBase, string sProxy)
		{
			Name = sName;
			this.uriBase = uriBase;
			this.sProxy = sProxy;
		}

		/// <summary>name given to Parse (the document element)</summary>
		public string Name { get; private set; }

		/// <returns>the element of that name, or null when it is not declared</returns>
		public ElementDecl FindElement(string sName)
		{
			ElementDecl ed;
			dictElements.TryGetValue(sName, out ed);
			return ed;
		}

		/// <summary>
		/// Reads the DTD at url (a file URI, a path, or an http(s) address), relative to baseUri.
		/// </summary>
		public static SgmlDtd Parse(Uri baseUri, string name, string pubid, string url, string subset, string proxy, XmlNameTable nt)
		{
			Uri uri = baseUri != null ? new Uri(baseUri, url) : new Uri(Path.GetFullPath(url));
			SgmlDtd dtd = new SgmlDtd(name, uri, proxy);
			dtd.Read(subset, dtd.Load(uri));
			return dtd;
		}

		/// <summary>
		/// Reads the DTD from a reader; external entities are found relative to baseUri.
		/// </summary>
		public static SgmlDtd Parse(Uri baseUri, string name, string pubid, TextReader input, string subset, string proxy, XmlNameTable nt)
		{
			SgmlDtd dtd = new SgmlDtd(name, baseUri, proxy);
			dtd.Read(subset, input.ReadToEnd());
			return dtd;
		}

		private string Load(Uri uri)
		{
			if (uri.IsFile)
			{
				return File.ReadAllText(uri.LocalPath);
			}
			WebRequest rqst = WebRequest.Create(uri);
			if (sProxy != null)
			{
				rqst.Proxy = new WebProxy(sProxy);
			}
			using (WebResponse resp = rqst.GetResponse())
			using (StreamReader srdr = new StreamReader(resp.GetResponseStream()))
			{
				return srdr.ReadToEnd();
			}
		}

		/// <returns>text of an external entity, or empty when it cannot be read</returns>
		private string LoadExternal(string sSystem)
		{
			try
			{
				return Load(uriBase != null ? new Uri(uriBase, sSystem) : new Uri(Path.GetFullPath(sSystem)));
			}
			catch (Exception)
			{
				// In this stub an external entity that cannot be read becomes empty text, whereas
				// SgmlReader's own SgmlDtd lets the read error propagate to the caller.
				return "";
			}
		}

		#region declarations
		private void Read(string sSubset, string sText)
		{
			if (sSubset != null)
			{
				sText = sSubset + "\n" + sText;
			}
			int i = 0;
			while (i < sText.Length)
			{
				char ch = sText[i];
				if (char.IsWhiteSpace(ch))
				{
					i++;
				}
				else if (ch == '%' && IsNameChar(At(sText, i + 1)))
				{
					int iEnd;
					string sName = ReadRefName(sText, i, out iEnd);
					sText = sText.Substring(0, i) + EntityText(sName, true) + sText.Substring(iEnd);
				}
				else if (string.CompareOrdinal(sText, i, "<!--", 0, 4) == 0)
				{
					i = SkipComment(sText, i + 4);
				}
				else if (string.CompareOrdinal(sText, i, "<![", 0, 3) == 0)
				{
					int iOpen = sText.IndexOf('[', i + 3);
					if (iOpen < 0)
					{
						break;
					}
					string sStatus = Expand(sText.Substring(i + 3, iOpen - i - 3));
					i = sStatus.IndexOf("IGNORE", StringComparison.OrdinalIgnoreCase) >= 0
						? SkipMarkedSection(sText, iOpen + 1) : iOpen + 1;
				}
				else if (string.CompareOrdinal(sText, i, "]]>", 0, 3) == 0)
				{
					i += 3;
				}
				else if (string.CompareOrdinal(sText, i, "<?", 0, 2) == 0)
				{
					int iEnd = sText.IndexOf("?>", i, StringComparison.Ordinal);
					i = iEnd < 0 ? sText.Length : iEnd + 2;
				}
				else if (string.CompareOrdinal(sText, i, "<!", 0, 2) == 0)
				{
					i = ReadDeclaration(sText, i + 2);
				}
				else
				{
					i++;
				}
			}
		}

		private int ReadDeclaration(string sText, int i)
		{
			int iStart = i;
			while (i < sText.Length && IsNameChar(sText[i]))
			{
				i++;
			}
			string sKeyword = sText.Substring(iStart, i - iStart).ToUpperInvariant();
			StringBuilder sbBody = new StringBuilder();
			char chQuote = '\0';
			for (; i < sText.Length; i++)
			{
				char ch = sText[i];
				if (chQuote != '\0')
				{
					if (ch == chQuote)
					{
						chQuote = '\0';
					}
				}
				else if (ch == '"' || ch == '\'')
				{
					chQuote = ch;
				}
				else if (ch == '-' && At(sText, i + 1) == '-')
				{
					int iEnd = sText.IndexOf("--", i + 2, StringComparison.Ordinal);
					i = iEnd < 0 ? sText.Length : iEnd + 1;
					sbBody.Append(' ');
					continue;
				}
				else if (ch == '>')
				{
					i++;
					break;
				}
				sbBody.Append(ch);
			}
			string sBody = sbBody.ToString();
			switch (sKeyword)
			{
				case "ENTITY":
					DeclareEntity(Tokenize(sBody));
					break;
				case "ELEMENT":
					DeclareElement(Tokenize(Expand(sBody)));
					break;
				case "ATTLIST":
					DeclareAttList(Tokenize(Expand(sBody)));
					break;
			}
			return i;
		}

		private void DeclareEntity(List<string> lstTok)
		{
			if (lstTok.Count < 3 || lstTok[0] != "%")
			{
				// This stub drops general entities, so it offers no lookup of them, unlike
				// SgmlReader's SgmlDtd, which keeps them and returns them from FindEntity.
				return; // general entities are not needed
			}
			string sName = lstTok[1];
			if (dictEntities.ContainsKey(sName) || dictExternal.ContainsKey(sName))
			{
				return; // the first declaration holds
			}
			string sKind = lstTok[2].ToUpperInvariant();
			if (sKind == "PUBLIC" || sKind == "SYSTEM")
			{
				int iSystem = sKind == "PUBLIC" ? 4 : 3;
				dictExternal[sName] = lstTok.Count > iSystem ? Unquote(lstTok[iSystem]) : null;
			}
			else
			{
				dictEntities[sName] = Unquote(lstTok[lstTok.Count > 3 && !IsQuoted(lstTok[2]) ? 3 : 2]);
			}
		}

		private void DeclareElement(List<string> lstTok)
		{
			int i = 0;
			List<string> lstNames = ReadNameOrGroup(lstTok, ref i);
			bool bEndTagOptional = false;
			if (i + 1 < lstTok.Count && IsOmission(lstTok[i]) && IsOmission(lstTok[i + 1]))
			{
				bEndTagOptional = string.Compare(lstTok[i + 1], "O", true) == 0;
				i += 2;
			}
			ContentModel cm = new ContentModel();
			HashSet<string> setInclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> setExclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string sContent = i < lstTok.Count ? lstTok[i].ToUpperInvariant() : "EMPTY";
			switch (sContent)
			{
				case "EMPTY":
				case "CDATA":
				case "RCDATA":
				case "ANY":
					cm.DeclaredContent = (DeclaredContent)Enum.Parse(typeof(DeclaredContent), sContent);
					i++;
					break;
				default:
					cm.DeclaredContent = DeclaredContent.Default;
					ReadGroup(lstTok, ref i, cm.setNames);
					if (i < lstTok.Count && "?*+".Contains(lstTok[i]) && At(lstTok, i + 1) != "(")
					{
						i++;
					}
					break;
			}
			while (i + 1 < lstTok.Count && lstTok[i + 1] == "(")
			{
				HashSet<string> set = lstTok[i] == "+" ? setInclusions : setExclusions;
				i++;
				ReadGroup(lstTok, ref i, set);
			}
			foreach (string sName in lstNames)
			{
				ElementDecl ed = new ElementDecl(sName, bEndTagOptional, cm, AttList(sName));
				ed.setInclusions = setInclusions;
				ed.setExclusions = setExclusions;
				dictElements[sName] = ed;
			}
		}

		private void DeclareAttList(List<string> lstTok)
		{
			int i = 0;
			List<string> lstNames = ReadNameOrGroup(lstTok, ref i);
			while (i < lstTok.Count)
			{
				string sAttr = lstTok[i++];
				// declared value: a keyword, an enumeration group, or NOTATION and a group
				if (string.Compare(At(lstTok, i), "NOTATION", true) == 0 && At(lstTok, i + 1) == "(")
				{
					i++;
				}
				if (At(lstTok, i) == "(")
				{
					ReadGroup(lstTok, ref i, new HashSet<string>());
				}
				else
				{
					i++;
				}
				// default value: #FIXED and a value, or one token
				if (string.Compare(At(lstTok, i), "#FIXED", true) == 0)
				{
					i++;
				}
				i++;
				foreach (string sName in lstNames)
				{
					Dictionary<string, AttDef> dict = AttList(sName);
					if (!dict.ContainsKey(sAttr))
					{
						dict[sAttr] = new AttDef(sAttr);
					}
				}
			}
		}

		private Dictionary<string, AttDef> AttList(string sElement)
		{
			Dictionary<string, AttDef> dict;
			if (!dictAttLists.TryGetValue(sElement, out dict))
			{
				dict = new Dictionary<string, AttDef>(StringComparer.OrdinalIgnoreCase);
				dictAttLists[sElement] = dict;
			}
			return dict;
		}

		/// <summary>
		/// A name, or a group of names (A|B|C)
		/// </summary>
		private static List<string> ReadNameOrGroup(List<string> lstTok, ref int i)
		{
			HashSet<string> set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (At(lstTok, i) == "(")
			{
				ReadGroup(lstTok, ref i, set);
			}
			else if (i < lstTok.Count)
			{
				set.Add(lstTok[i++]);
			}
			return new List<string>(set);
		}

		/// <summary>
		/// Collects the names of a parenthesized (nested) group; i is left after its closing parenthesis.
		/// </summary>
		private static void ReadGroup(List<string> lstTok, ref int i, HashSet<string> setNames)
		{
			int cDepth = 0;
			for (; i < lstTok.Count; i++)
			{
				string sTok = lstTok[i];
				if (sTok == "(")
				{
					cDepth++;
				}
				else if (sTok == ")")
				{
					if (--cDepth == 0)
					{
						i++;
						return;
					}
				}
				else if (IsNameChar(sTok[0]) && sTok[0] != '#' && sTok[0] != '-')
				{
					setNames.Add(sTok);
				}
			}
		}
		#endregion declarations

		#region text
		/// <returns>replacement text of a parameter entity ("" when unknown)</returns>
		private string EntityText(string sName, bool bExternal)
		{
			string sText;
			if (dictEntities.TryGetValue(sName, out sText))
			{
				return " " + sText + " ";
			}
			if (bExternal && dictExternal.TryGetValue(sName, out sText))
			{
				dictExternal.Remove(sName); // read once
				return sText == null ? "" : "\n" + LoadExternal(sText) + "\n";
			}
			return " ";
		}

		/// <summary>
		/// Replaces parameter entity references (outside quoted strings) and drops -- comments --.
		/// </summary>
		private string Expand(string s)
		{
			StringBuilder sb = new StringBuilder(s);
			char chQuote = '\0';
			int cExpansion = 0;
			for (int i = 0; i < sb.Length; i++)
			{
				char ch = sb[i];
				if (chQuote != '\0')
				{
					if (ch == chQuote)
					{
						chQuote = '\0';
					}
				}
				else if (ch == '"' || ch == '\'')
				{
					chQuote = ch;
				}
				else if (ch == '-' && i + 1 < sb.Length && sb[i + 1] == '-')
				{
					string sRest = sb.ToString(i + 2, sb.Length - i - 2);
					int iEnd = sRest.IndexOf("--", StringComparison.Ordinal);
					int cch = iEnd < 0 ? sb.Length - i : iEnd + 4;
					sb.Remove(i, cch).Insert(i, " ");
				}
				else if (ch == '%' && i + 1 < sb.Length && IsNameChar(sb[i + 1]) && ++cExpansion < 100000)
				{
					int iEnd;
					string sName = ReadRefName(sb.ToString(), i, out iEnd);
					sb.Remove(i, iEnd - i).Insert(i, EntityText(sName, false));
					i--; // read the replacement again, it may hold references
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Splits a declaration into names, quoted literals and delimiters.
		/// </summary>
		private static List<string> Tokenize(string s)
		{
			List<string> lstTok = new List<string>();
			int i = 0;
			while (i < s.Length)
			{
				char ch = s[i];
				if (char.IsWhiteSpace(ch))
				{
					i++;
				}
				else if (ch == '"' || ch == '\'')
				{
					int iEnd = s.IndexOf(ch, i + 1);
					iEnd = iEnd < 0 ? s.Length : iEnd + 1;
					lstTok.Add(s.Substring(i, iEnd - i));
					i = iEnd;
				}
				else if (IsNameChar(ch) && ch != '-')
				{
					int iStart = i++;
					while (i < s.Length && IsNameChar(s[i]) && s[i] != '#')
					{
						i++;
					}
					lstTok.Add(s.Substring(iStart, i - iStart));
				}
				else
				{
					lstTok.Add(ch.ToString());
					i++;
				}
			}
			return lstTok;
		}

		private static int SkipComment(string sText, int i)
		{
			// the comment ends at -- followed by >, with white space between allowed
			while (true)
			{
				int iEnd = sText.IndexOf("--", i, StringComparison.Ordinal);
				if (iEnd < 0)
				{
					return sText.Length;
				}
				i = iEnd + 2;
				int j = i;
				while (j < sText.Length && char.IsWhiteSpace(sText[j]))
				{
					j++;
				}
				if (At(sText, j) == '>')
				{
					return j + 1;
				}
			}
		}

		private static int SkipMarkedSection(string sText, int i)
		{
			int cDepth = 1;
			while (i < sText.Length)
			{
				if (string.CompareOrdinal(sText, i, "<![", 0, 3) == 0)
				{
					cDepth++;
					i += 3;
				}
				else if (string.CompareOrdinal(sText, i, "]]>", 0, 3) == 0)
				{
					i += 3;
					if (--cDepth == 0)
					{
						break;
					}
				}
				else
				{
					i++;
				}
			}
			return i;
		}

		private static string ReadRefName(string s, int i, out int iEnd)
		{
			int iStart = ++i;
			while (i < s.Length && IsNameChar(s[i]) && s[i] != '#')
			{
				i++;
			}
			string sName = s.Substring(iStart, i - iStart);
			iEnd = At(s, i) == ';' ? i + 1 : i;
			return sName;
		}

		private static bool IsNameChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '.' || ch == '-' || ch == '_' || ch == ':' || ch == '#';
		}

		private static bool IsOmission(string sTok)
		{
			return sTok == "-" || string.Compare(sTok, "O", true) == 0;
		}

		private static bool IsQuoted(string sTok)
		{
			return sTok.Length > 0 && (sTok[0] == '"' || sTok[0] == '\'');
		}

		private static string Unquote(string sTok)
		{
			return IsQuoted(sTok) ? sTok.Substring(1, Math.Max(0, sTok.Length - 2)) : sTok;
		}

		private static char At(string s, int i)
		{
			return i < s.Length ? s[i] : '\0';
		}

		private static string At(List<string> lst, int i)
		{
			return i < lst.Count ? lst[i] : null;
		}
		#endregion text
	}
}
