using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ZenraTra.Config;
using HtmlHelper;

namespace SiteVerify
{
    // This object is saved to and read from the XML configuration file.
    public class Configurator : XMLConfig
    {
	    // This database contains sites that should be excluded. We don't
	    // want to check links to sites like Yahoo.com.
        public ExclusionDictionary Exclusions
        { get; set; }

        public StringList SiteList
        { get; set; }
        public String UserAgentString 
        { get; set; }
        public Boolean ShowExcluded
        { get; set; }
        public Boolean acceptEULA
        { get; set; }
        public int OptionThreads
        { get; set; }
        public int OptionLimit
        { get; set; }
        public int OptionHTTPTimeout
        { get; set; }
        public Boolean OptionClear
        { get; set; }
        public Boolean OptionForward
        { get; set; }
        public Boolean OptionShowInc
        { get; set; }
        public Boolean OptionKeepText
        { get; set; }
        public Boolean OptionFoldCase
        { get; set; }
        public Boolean OptionFirefox
        { get; set; }
        public Boolean OptionRelaxed
        { get; set; }
        // Set this option to true when checking a site that
        // refers to an out of date home page, i,e, not 
        // index.htm or index.html. This has the effect of
        // only checking links that refer to  pages in the
        // same directory as the home page.
        public Boolean OptionsLimitToURL 
        { get; set; }
        
        static Configurator()
        {

            // These options shouldn't change with versions, so
            // don't put in the version number. Also, some values
            // aren't set until the current version is derived
            // by querying ZenraTra.General.

            // Don't base what we save and restore on 
            // XMLConfig settings.
            XMLConfig.ApplyVersionInfo = false;
        }
        
        // Create a new configurator and set some defaults.
        public Configurator()
        { 
            // SiteList and Exclusions start empty rather than null, so a fresh configurator can be
            // enumerated without a null check.
            SiteList = new StringList();
            UserAgentString = null;
            Exclusions = new ExclusionDictionary();
            
            // Default the number of threads to use and the data limit.
            OptionThreads = 5;
            OptionLimit = 10000;
            OptionHTTPTimeout = -1;
            OptionClear = true;
            OptionForward = true;
            OptionFoldCase = true;
        }
        
        // It may not be all that efficient, but load a new configurator
        // from the XML file. We really don't need the version 
        // information.
        public static Configurator Load()
        {
            // Only needed as an out argument; the version read back is discarded here.
            string versionInfo = null;
            Configurator config;
            if(!UtilitySerializer.Load<Configurator>(null, null, 
                out config, out versionInfo))
            {
                // When nothing can be loaded, fall back to the constructor defaults and still run
                // OnAfterLoading, so callers get the same post-load step either way.
                config = new Configurator();
                config.OnAfterLoading();
            }
            return config;
        }

        protected override Boolean IsCompatibleVersion()
        {
            // Get a current version. The current version
            // is always this version:W.X.Y.Z. For there
            // to be a compatible version, the W value
            // must match.
            String databaseVersion = UtilitySerializer.DefaultVersion;
            String[] parts;
            String[] configParts;

            // Split the version information into 4 parts on the .
            parts = databaseVersion.Split('.');
            configParts = base.VersionInformation.Split('.');

            // A version with more or fewer than four dot-separated fields, such as "2.1", is never
            // treated as compatible.
            if(configParts.Length != 4 || parts.Length != 4)
                return false;

            return configParts[0] == parts[0];
        }    
   }
	
    // This class is declared only so we can properly
    // save and reload List collections.
    public class StringList : List<String> { }
    public class ListDictionary : Dictionary<String, StringList> {	}
}
