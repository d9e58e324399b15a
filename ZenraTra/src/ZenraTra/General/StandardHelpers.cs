using System;
using System.Text;

namespace ZenraTra.General
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class StandardHelpers
	{
		/// <summary>
		/// Splits a PascalCase name into words ("NotFound" gives "Not Found"); a run of
		/// capitals stays one word ("HTTPVersion" gives "HTTP Version").
		/// </summary>
		/// <param name="s">name to split</param>
		/// <param name="bLowerCase">true to lower-case the words after the first</param>
		/// <returns>the words separated by spaces</returns>
		public static string SplitPascalCase(string s, bool bLowerCase)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				bool bWordStart = i > 0 && char.IsUpper(ch) &&
					(!char.IsUpper(s[i - 1]) || (i + 1 < s.Length && char.IsLower(s[i + 1])));
				// A capital starts a word after a non-capital, or after a capital when a
				// lower-case letter follows it. So "HTTPVersion" breaks before the V, and "A1B"
				// gives "A1 B".
				if (bWordStart)
				{
					sb.Append(' ');
				}
				// Only word-start letters are lower-cased, so "HTTPVersion" gives "HTTP version".
				sb.Append(bLowerCase && i > 0 && bWordStart ? char.ToLower(ch) : ch);
			}
			return sb.ToString();
		}
	}
}
