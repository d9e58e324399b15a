/*
 * About dialog that fills itself on Load. It shows an embedded RTF resource, the executing
 * assembly's name and four-part version, and the display name of every assembly loaded in the
 * current AppDomain, sorted. Links clicked in the text are handed to the main form's
 * LaunchBrowserProcess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace SiteVerify
{
    public partial class FormAbout : Form
    {
        public FormAbout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The name is prefixed with "SiteVerify.", so "About.rtf" looks up "SiteVerify.About.rtf"
        /// in the executing assembly's manifest.
        /// </summary>
        public static Stream GetResourceStream(string sResName)
        {
            StringBuilder sb = new StringBuilder("SiteVerify");
            sb.Append(".");
            sb.Append(sResName);
            Assembly asmMe = Assembly.GetExecutingAssembly();
            return asmMe.GetManifestResourceStream(sb.ToString());
        }

        public static string GetResourceString(string sResName)
        {
            string sResourceContents = null;

            // The stream and the reader are both disposed once the whole resource has been read as
            // text.
            using (Stream s = GetResourceStream(sResName))
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    sResourceContents = sr.ReadToEnd();
                }
            }

            return sResourceContents;
        }

        private string GetAssemblyVersion()
        {
            AssemblyName asm = Assembly.GetExecutingAssembly().GetName();
            string sName = asm.Name;
            return String.Format("{0}: {1}.{2}.{3}.{4}",
                sName,
                asm.Version.Major,
                asm.Version.Minor,
                asm.Version.Build,
                asm.Version.Revision);
        }

        private List<string> AssemblyList()
        {
            List<string> asmList = new List<string>();

            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in loadedAssemblies)
            {
                asmList.Add(asm.GetName().ToString());
            }
            // Sort uses the default string comparer on the full display names.
            asmList.Sort();

            return asmList;
        }

        private void HandleLoad()
        {
            string sAbout = GetResourceString("About.rtf");
            rtbxAbout.Rtf = sAbout;
            tbxVers.Text = GetAssemblyVersion();
            List<string> asmList = AssemblyList();
            foreach (string s in asmList)
            { lbxAsm.Items.Add(s); }
        }

        private void butnOK_Click(object sender, EventArgs e)
        {
        }

        private void FormAbout_Load(object sender, EventArgs e)
        {
            HandleLoad();
        }

        private void rtbxAbout_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            SiteVerify.MainForm.LaunchBrowserProcess(e.LinkText);
        }
    }
}
