using System;
using System.IO;
using System.Xml.Serialization;

namespace ZenraTra.Config
{
	/// <summary>
	/// Base of a configuration that is saved to and read from an XML file (see UtilitySerializer).
	/// </summary>
	public abstract class XMLConfig
	{
		/// <summary>
		/// When true the program's version is part of the configuration file's name.
		/// </summary>
		public static bool ApplyVersionInfo = true;

		/// <summary>
		/// Version of the program that saved the configuration.
		/// </summary>
		public string VersionInformation { get; set; }

		/// <summary>
		/// Tells whether a loaded configuration may be used by this version of the program.
		/// </summary>
		protected internal virtual bool IsCompatibleVersion()
		{
			// Exact string match, so a change in any field of the program version rejects the
			// saved file.
			return VersionInformation == UtilitySerializer.DefaultVersion;
		}

		/// <summary>
		/// Hook called after each load.
		/// </summary>
		public virtual void OnAfterLoading()
		{
		}

		/// <summary>
		/// Saves the configuration to its default file.
		/// </summary>
		/// <param name="sError">message when saving failed</param>
		/// <returns>true when saved</returns>
		public bool Save(out string sError)
		{
			sError = null;
			try
			{
				// Stamped before writing so the file carries the current version; the stamp stays
				// even if the save fails.
				VersionInformation = UtilitySerializer.DefaultVersion;
				// Save always uses the default folder and name, while Load can be given others.
				string sPath = UtilitySerializer.ConfigPath(GetType(), null, null);
				// Creates the application folder on first save and does nothing when it already
				// exists.
				Directory.CreateDirectory(Path.GetDirectoryName(sPath));
				using (StreamWriter swrt = new StreamWriter(sPath))
				{
					new XmlSerializer(GetType()).Serialize(swrt, this);
				}
				return true;
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				return false;
			}
		}
	}
}
