using System;

namespace ZenraTra.General
{
	/// <summary>
	/// Helpers for generic types.
	/// </summary>
	public static class GenericHelpers
	{
		/// <summary>
		/// The enum member of the given name, ignoring case.
		/// </summary>
		/// <typeparam name="T">enum type</typeparam>
		/// <param name="sName">name of the member</param>
		/// <returns>the member, or default(T) when the name is not a member</returns>
		public static T EnumFromString<T>(string sName) where T : struct
		{
			T tValue;
			// IsDefined rejects numeric strings such as "42" that TryParse accepts. A miss returns
			// the zero value, which looks the same as a member equal to zero.
			if (sName != null && Enum.TryParse<T>(sName, true, out tValue) && Enum.IsDefined(typeof(T), tValue))
			{
				return tValue;
			}
			return default(T);
		}
	}
}
