using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace ZenraTra.Config
{
	/// <summary>
	/// Reads and writes XMLConfig objects as XML files, by default in the user's
	/// application-data folder under the program's name.
	/// </summary>
	public static class UtilitySerializer
	{
		/// <summary>program whose name and version the configuration carries (FormsAppInstance.Run sets it)</summary>
		internal static Assembly asmProgram = Assembly.GetEntryAssembly() ?? typeof(UtilitySerializer).Assembly;
		/// <summary>
		/// Computed once from asmProgram when the class initializes; a later assignment to
		/// asmProgram does not change this name unless it is set too.
		/// </summary>
		internal static string sAppName = asmProgram.GetName().Name;

		/// <summary>
		/// The program's version as W.X.Y.Z.
		/// </summary>
		public static string DefaultVersion
		{
			get { return asmProgram.GetName().Version.ToString(); }
		}

		/// <summary>
		/// Path of the configuration file of a type.
		/// </summary>
		/// <param name="tConfig">type of the configuration</param>
		/// <param name="sFolder">folder, or null for the default folder</param>
		/// <param name="sFile">file name, or null for the default name</param>
		internal static string ConfigPath(Type tConfig, string sFolder, string sFile)
		{
			if (sFolder == null)
			{
				sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), sAppName);
			}
			if (sFile == null)
			{
				// With ApplyVersionInfo, each program version reads and writes its own file, for
				// example "MyConfig.1.2.0.0.xml" for version 1.2.0.0.
				sFile = XMLConfig.ApplyVersionInfo
					? string.Format("{0}.{1}.xml", tConfig.Name, DefaultVersion)
					: tConfig.Name + ".xml";
			}
			return Path.Combine(sFolder, sFile);
		}

		/// <summary>
		/// Loads a configuration.
		/// </summary>
		/// <param name="sFolder">folder, or null for the default folder</param>
		/// <param name="sFile">file name, or null for the default name</param>
		/// <param name="tConfig">the configuration read, or null</param>
		/// <param name="sVersion">version saved with it, or null</param>
		/// <returns>false when there is no file, it cannot be read, or its version is not compatible</returns>
		public static bool Load<T>(string sFolder, string sFile, out T tConfig, out string sVersion) where T : XMLConfig
		{
			tConfig = null;
			sVersion = null;
			string sPath = ConfigPath(typeof(T), sFolder, sFile);
			// A missing file is a plain false, not an exception.
			if (!File.Exists(sPath))
			{
				return false;
			}
			try
			{
				using (StreamReader srdr = new StreamReader(sPath))
				{
					tConfig = (T)new XmlSerializer(typeof(T)).Deserialize(srdr);
				}
				// Set before the compatibility check and not cleared afterwards, so a caller can
				// see which version an incompatible file came from.
				sVersion = tConfig.VersionInformation;
				if (!tConfig.IsCompatibleVersion())
				{
					tConfig = null;
					return false;
				}
			}
			catch (Exception)
			{
				// Any read or deserialize failure is reported as false; sVersion is then null.
				tConfig = null;
				return false;
			}
			// Runs only for a compatible configuration, and outside the try, so exceptions from
			// the hook reach the caller.
			tConfig.OnAfterLoading();
			return true;
		}
	}
}
