/*
 * Entry point that creates the application instance, runs it under the name "SiteVerify" and
 * returns its result as the process exit code.
 */
using System;

using ZenraTra.Forms;

namespace SiteVerify
{
    public static class SiteVerify
    {
        private static FormsAppInstance<FormVerify> _appInstance;
        public static FormsAppInstance<FormVerify> Instance { get { return _appInstance; } }
        /// <summary>
        /// Reads through _appInstance, which is set only once Main has started.
        /// </summary>
        public static FormVerify MainForm { get { return _appInstance.MainForm; } }

        [STAThread]
        private static int Main(string[] args)
        {
            _appInstance = new FormsAppInstance<FormVerify>();
            return _appInstance.Run("SiteVerify", args);
        }
    }
}
