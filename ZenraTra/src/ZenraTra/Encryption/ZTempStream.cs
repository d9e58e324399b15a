using System;
using System.IO;

namespace ZenraTra.Encryption
{
	/// <summary>
	/// Helpers for moving data between temporary streams.
	/// </summary>
	public static class ZTempStream
	{
		/// <summary>
		/// Copy the rest of one stream into another.
		/// </summary>
		/// <param name="strmFrom">stream read from its current position to its end</param>
		/// <param name="strmTo">stream written to</param>
		/// <param name="bCloseFrom">close the source afterwards (when it is finished with)</param>
		public static void PourStream(Stream strmFrom, Stream strmTo, bool bCloseFrom)
		{
			// Copies from the source's current position. The target stays open at its new end and
			// is not rewound.
			strmFrom.CopyTo(strmTo);
			if (bCloseFrom)
			{
				strmFrom.Close();
			}
		}
	}
}
