using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZenraTra.Forms
{
	/// <summary>
	/// Reads resources embedded in the program's assembly.
	/// </summary>
	public class ResHelper
	{
		/// <summary>
		/// Reads a text resource of the calling assembly.
		/// </summary>
		/// <param name="sName">resource name, with or without the assembly's namespace prefix</param>
		/// <returns>the text, or null when there is no such resource</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetResourceString(string sName)
		{
			// NoInlining keeps this method as a real frame, so the calling assembly is the
			// caller's and not its caller's.
			Assembly asm = Assembly.GetCallingAssembly();
			foreach (string sRes in asm.GetManifestResourceNames())
			{
				// The first match wins, ignoring case. "Help.rtf" matches "Prog.Forms.Help.rtf".
				if (sRes == sName || sRes.EndsWith("." + sName, StringComparison.OrdinalIgnoreCase))
				{
					using (StreamReader srdr = new StreamReader(asm.GetManifestResourceStream(sRes)))
					{
						return srdr.ReadToEnd();
					}
				}
			}
			return null;
		}
	}
}
