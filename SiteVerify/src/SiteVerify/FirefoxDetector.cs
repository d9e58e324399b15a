/*
 * Finds the Firefox executable path in the local-machine registry and builds command-line
 * arguments for opening a URL or file with it. MozillaPath reads the CurrentVersion value under
 * the base key, then reads PathToExe from that version's "Main" subkey. CurrentMozilla closes the
 * base key, and its caller closes the subkey it returns. A missing key or value along the way
 * yields null.
 */
using System;

using Microsoft.Win32;

namespace SiteVerify
{
    public static class FirefoxDetector
    {
        private static readonly string sHKLMMozillaBase = @"SOFTWARE\Mozilla\Mozilla Firefox";

        /// <summary>
        /// Returns null instead of throwing when the key cannot be opened, so callers only test for
        /// null.
        /// </summary>
        private static RegistryKey MozillaAppBase()
        {
            RegistryKey rkMozillaBase = null;
            try { rkMozillaBase = Registry.LocalMachine.OpenSubKey(sHKLMMozillaBase); }
            catch (Exception) { rkMozillaBase = null; }
            return rkMozillaBase;
        }

        private static RegistryKey CurrentMozilla()
        {
            RegistryKey rkMozillaBase = MozillaAppBase();
            RegistryKey rkMozillaApp = null;
            string sFfVers;
            string sAppVersPath;
            if (rkMozillaBase != null)
            {
                sFfVers = (string)rkMozillaBase.GetValue("CurrentVersion", null);
                if (sFfVers != null)
                {
                    // A CurrentVersion value V gives the subkey path "V\Main" under the base key.
                    sAppVersPath = String.Format(@"{0}\Main", sFfVers);
                    rkMozillaApp = rkMozillaBase.OpenSubKey(sAppVersPath);
                }
            }

            if (rkMozillaBase != null) 
            { rkMozillaBase.Close(); }
            return rkMozillaApp;
        }

        public static string MozillaPath()
        {
            string sMozillaPath = null;

            RegistryKey rkMozillaApp = CurrentMozilla();
            if (rkMozillaApp != null)
            {
                sMozillaPath = (string)rkMozillaApp.GetValue("PathToExe", null);
                rkMozillaApp.Close();
            }

            return sMozillaPath;
        }

        /// <summary>
        /// With bInTab, "a.html" gives sArgs of -new-tab "a.html"; otherwise sArgs is the argument
        /// unchanged. Both outputs are null when no executable path was found.
        /// </summary>
        public static string MozillaInvoke(string sUrlOrFile, bool bInTab, out string sArgs)
        {
            sArgs = null;
            string sMozillaPath = MozillaPath();
            if (sMozillaPath == null)
            { return null; }

            if (bInTab)
            {
                sArgs = String.Format("-new-tab \"{0}\"", sUrlOrFile);
            }
            else
            {
                sArgs = sUrlOrFile;
            }

            return sMozillaPath;
        }
    }
}
