using System;
using System.Collections.Generic;

namespace ZenraTra.General
{
	/// <summary>
	/// Equality comparer for strings that ignores case.
	/// </summary>
	public class StringInsensitiveComparer : IEqualityComparer<string>
	{
		/// <returns>true when the strings are equal without regard to case</returns>
		public bool Equals(string s1, string s2)
		{
			return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
		}

		/// <returns>hash code that ignores case</returns>
		public int GetHashCode(string s)
		{
			// The hash uses the same ordinal ignore-case rule as Equals, so strings that compare
			// equal always hash alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
		}
	}
}
