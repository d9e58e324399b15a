using System;
using System.Text;

namespace ZenraTra.General
{
	/// <summary>
	/// Builds a small RTF document: groups, bold, text, tabs and new lines.
	/// </summary>
	public class RTFBuilder
	{
		private StringBuilder sbBody = new StringBuilder();

		/// <summary>opens a group; formatting set inside it ends with Unmark</summary>
		public void Mark()
		{
			sbBody.Append('{');
		}

		/// <summary>closes the group opened by Mark</summary>
		public void Unmark()
		{
			sbBody.Append('}');
		}

		/// <summary>bold from here to the end of the group</summary>
		public void Bold()
		{
			// Control words end with a space so the following text is not read as part of the
			// word.
			sbBody.Append(@"\b ");
		}

		/// <summary>appends text, escaping what RTF reserves</summary>
		public void Append(string s)
		{
			foreach (char ch in s)
			{
				if (ch == '\\' || ch == '{' || ch == '}')
				{
					sbBody.Append('\\').Append(ch);
				}
				else if (ch > 127)
				{
					sbBody.AppendFormat(@"\u{0}?", (int)ch);
				}
				else
				{
					sbBody.Append(ch);
				}
			}
		}

		/// <summary>appends formatted text</summary>
		public void AppendFormat(string sFormat, params object[] args)
		{
			// Without arguments the text is not formatted, so literal braces need no doubling.
			Append(args.Length == 0 ? sFormat : string.Format(sFormat, args));
		}

		/// <summary>appends a tab</summary>
		public void Tab()
		{
			sbBody.Append(@"\tab ");
		}

		/// <summary>ends the paragraph</summary>
		public void NewLine()
		{
			sbBody.Append(@"\par" + "\n");
		}

		/// <returns>the RTF document</returns>
		public override string ToString()
		{
			// \fs18 is in half-points, so the text is 9 pt Tahoma.
			return @"{\rtf1\ansi\deff0{\fonttbl{\f0 Tahoma;}}\f0\fs18 " + sbBody.ToString() + "}";
		}
	}
}
