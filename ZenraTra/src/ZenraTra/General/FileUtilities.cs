using System;
using System.IO;

namespace ZenraTra.General
{
	/// <summary>
	/// Helpers for files.
	/// </summary>
	public static class FileUtilities
	{
		/// <summary>
		/// The latest of a file's creation and last-write times.
		/// </summary>
		/// <param name="sPath">path of an existing file</param>
		/// <returns>the most recent of the two times</returns>
		public static DateTime MostRecentModification(string sPath)
		{
			DateTime dtCreated = File.GetCreationTime(sPath);
			DateTime dtWritten = File.GetLastWriteTime(sPath);
			// A copied file can have a creation time later than its last write, so the later of
			// the two is returned.
			return dtCreated > dtWritten ? dtCreated : dtWritten;
		}
	}
}
