using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;

using HtmlHelper;
using ZenraTra.Config;
using ZenraTra.General;


namespace SiteVerify
{
    /// <summary>
    /// <para>SiteVerify exists to verify the entire set of links to and from
    /// a certain URI or virtual site (set of URIs with same base URL).</para>
    /// <para><b>Warning:</b> This application generates network traffic,
    /// essentially equivalent to a spider or web crawler. In particular,
    /// it generates concurrent HTTP GET requests, and concurrency is limited by
    /// the programmer creating this application.</para>
    /// <para><b>History</b></para>
    /// <para>-- in 1.2.57.0 added control for HTTP timeout.</para>
    /// <para>-- in 1.2.13.0 resolved problems with Site URL checkboxes and the
    /// target limit (now limited to a million).</para>
    /// <para>-- in 1.2.11.0 added new "info line" to the bottom of the display
    /// to show items processing, unique targets, and pages parsed, and produced
    /// a usable exclusion capability</para>
    /// </summary>
    public partial class FormVerify : Form
    {
        /// <summary>
        /// Initial thread count until the saved settings are loaded.
        /// </summary>
        static readonly int cThreadsDefault = 5;
        /// <summary>
        /// Upper bound on rows kept in the running items list; older rows are dropped.
        /// </summary>
        static readonly int cItemsDoneMax = 5000;
        /// <summary>
        /// The target limit menu runs from this minimum to cTargetLimitMax in steps of ten.
        /// </summary>
        static readonly int cTargetLimitMin = 100;
        static readonly int cTargetLimitMax = 1000000;
        static readonly int cTargetLimitDefault = 10000;
        /// <summary>
        /// Maximum number of URLs saved in the Address combobox history.
        /// </summary>
        static readonly int cUrlSave = 30;   // maximum # of URLs saved in Address combobox
        static readonly string sUrlDefault = "http://localhost/";
        static readonly char chSiteSep = '|';  // between URLs in string variable list
        static readonly char chExclSep = ';';  // between exclusions in the same list (old style)


        //---------
        // Private usings and types
        //---------

        private class PairTimeout : Tuple<int, string>
        {
            /// <summary>
            /// Item1 is the timeout in milliseconds, with -1 for the default; Item2 is the menu
            /// label.
            /// </summary>
            public PairTimeout(int cms, string sTitle)
                : base(cms, sTitle)            { }
        }// PairTimeout

        /// <summary>
        /// State of the results of the latest checking run.
        /// </summary>
        public enum EResults
        {
            Void,
            Incomplete,
            Complete,
        }// EResults

        /// <summary>
        /// Image indices in the tree view's image list.
        /// </summary>
        public enum ETreeImage
        {
            WebPage,
            MimeItem,
            NotFound,
            Incomplete,
            ParseError,
            Excluded,
        }// ETreeImage




        //---------
        // Private variables
        //---------
        private string sTitle;
        private Configurator CurrentConfiguration { get; set; }
        private ExclusionDictionary Exclusions { get { return CurrentConfiguration.Exclusions; } }
        private EResults erslt;
        private XLinkChecker xlChecker;
        private int cThreads = cThreadsDefault;
        private int cTargetLimit = cTargetLimitDefault;
        /// <summary>
        /// Nesting depth of HandleTimer, used to ignore ticks that arrive while a tick is still
        /// being handled.
        /// </summary>
        private int cTimerEntry;
        private int cFiddle;                                // semaphore, bumped when we're entering a fiddly zone that other methods cannot alter
        /// <summary>
        /// Set by HandleTimer once registrations reach cTargetLimit; acted on at the next tick.
        /// </summary>
        private bool bForceStop;                           // processing exceeds maximum
        /// <summary>
        /// -1 selects the "Default" timeout entry.
        /// </summary>
        private int cHTTPTimeout = -1;
        /// <summary>
        /// Replaced at load by CaptureThreadMenus with the counts read from the menu tags.
        /// </summary>
        private int[] aiMenuThreads = { 1, 2, 5, 10, 20 }; // back-up if DevStudio has trouble with variadic array (!)


        private bool bRunningExclusionsActive;
        private bool bDebug;                               // shows the Test menu item



        //---------
        // Construction
        //---------
        public FormVerify()
        {
            InitializeComponent();
            sTitle = Text;
        }// FormVerify


        //---------
        // Accessors
        //---------
        /// <summary>
        /// The complete set of results, present when Running() returns false
        /// and the checking process has completed. Accessing this property
        /// when the checking process is still running returns null.
        /// </summary>
        private XLinkChecker.XLinkResults Results
        {
            get
            {
                // Null both before any run and while a run is active, so callers must treat null
                // as "nothing to show yet".
                if (xlChecker == null)
                    return null;
                if (Running())
                    return null;
                return xlChecker.Results;
            }
        }// Results

        /// <summary>
        /// The XLinkChecker object working on the current task.
        /// </summary>
        private XLinkChecker Checker
        {
            get { return xlChecker;   }
            set { xlChecker = value;  }
        }// Checker


        //---------
        // Private methods and event handlers
        //---------
        /// <summary>
        /// Code to be executed when the main form first loads the screen.
        /// </summary>
        private void HandleLoad()
        {
            // in fiddle zone: loading flags and combobox from application settings
            cFiddle++;

            menuActTest.Enabled = menuActTest.Visible = bDebug;

            // application settings, including target limit menu
            CaptureThreadMenus();
            GetApplicationSettings();
            SyncThreadMenus();
            BuildTargetLimitMenu();
            BuildTimeoutMenu();


            // other settings (user probably holding down mouse button when
            // application starts, so we're not going to save them)
            HandleHtmlText();         // defaults into place
            // Setting Checked raises CheckedChanged, which would call RepairUrl; the raised
            // cFiddle makes that handler return early.
            ckbxSite.Checked = true;
            cFiddle--;
            erslt = EResults.Void;     // nothing has been tested yet

            // load features
            LoadResults();
            SetTitle();
            tabRight.SelectTab(tbpgConfig);
            HandleActivation();
            // Runs last because it can close the form when the agreement is declined.
            HandleEULA();
        }// HandleLoad


        /// <summary>
        /// Starts the default browser for the given address as a separate process.
        /// </summary>
        /// <param name="sUrl"></param>
        private void LaunchDefaultBrowserProcess(string sUrl)
        {
            Process.Start(sUrl);
        }// LaunchDefaultBrowserProcess


        /// <summary>
        /// The directory containing the executable file
        /// </summary>
        private static string ExecutableDirectory
        {
            get
            {
                return Path.GetDirectoryName(Application.ExecutablePath);
            }
        }// ExecutableDirectory

        private static string HelpDirectory
        {
            get
            {
                return Path.Combine(
                    ExecutableDirectory,
                    "Help");
            }
        }//HelpDirectory

        private void StartHelpBrowser()
        {
            string sPath = Path.Combine(
                    HelpDirectory,
                    "default.htm");
            LaunchDefaultBrowserProcess(sPath);
        }// StartHelpBrowser


        /// <summary>
        /// Verifies the URL in the box. If return is true, the URL is valid
        /// and operations should proceed. If the return value is false, the
        /// URL wasn't valid (null string, for example, or the wrong sort of
        /// URL for some reason) and operations must be cancelled. The uri
        /// parameter pertains to two cases:
        /// <list type="bullet">
        /// <item><description>The URL is valid as typed</description></item>
        /// <item><description>The URL has some small flaw (such as
        /// fragment locator) that can be fixed by the code.</description></item>
        /// </list>
        /// When cbxUrl.Text is null -- presumably from a serious internal error
        /// -- we report false, and uri is set to null.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private bool VerifyUrl(out Uri uri)
        {
            // error check
            uri = null;
            if (cbxUrl.Text == null)
                return false;

            // do we have a viable URI?
            bool bOk = false;
            try
            {
                // UriBuilder accepts a bare host such as "localhost" and supplies a scheme; input
                // it cannot parse throws and is reported as false.
                var builder = new UriBuilder(cbxUrl.Text.Trim());
                uri = builder.Uri;
                // Any URL with a query string is rejected; uri still holds the parsed value in
                // that case even though false is returned.
                bOk = uri.Query == null || uri.Query.Length == 0;
            }
            catch
            {
                bOk = false;
            }
            return bOk;
        }// (VerifyUrl)

        private bool VerifyUrl()
        {
            Uri uri;
            return VerifyUrl(out uri);
        }// (VerifyUrl)

        /// <summary>
        /// Uses some common HTML page patterns to determine whether the
        /// URL provided is a probable HTML page rather than a directory. We first
        /// look for anyting that looks like a filetype in its final step, thereby
        /// guiding us past relative paging systems like "tabs/filename.ext". We
        /// then check for a slash, which would signify a directory rather than
        /// a fixed filename.
        /// Note that the step may end in a suggest of a filename, even if no
        /// actual filename (like "index.html") is given.
        /// </summary>
        /// <param name="sUri"></param>
        /// <returns></returns>
        bool ProbablePage(string sUri)
        {
            // start searching in place
            int ich = sUri.Length - 1;

            // trim trailing slashes, then search in place
            if (sUri[ich] == '/')
                ich--;

            for (; --ich >= 0; )
            {
                char ch = sUri[ich];
                if (ch == '.')
                    return true;
                else if (ch == '/')
                    break;
            }
            return false;
        }// ProbablePage

        /// <summary>
        /// In order to make it easier to enter a URL in the box, we accept
        /// this event to correct for common incomplete URLs and possibilities
        /// of case. For example, if the user chooses Site but forgets the ending
        /// slash, we just add the darn thing. We also use VerifyUrl to clean
        /// up the minor mistakes, like fragment tags.
        /// </summary>
        private void RepairUrl()
        {
            if (VerifyUrl())
            {
                // rule one: site + slash
                if (ckbxSite.Checked)
                {
                    string s = cbxUrl.Text.Trim();
                    if (!ProbablePage(s))
                        if (s.LastIndexOf('/') != s.Length-1)
                        {
                            s += '/';
                            cbxUrl.Text = s;
                        }
                }

                // rule two: use canonical presentation
                Uri uri;
                // The second VerifyUrl replaces the text with the Uri's canonical form, which also
                // lowercases the scheme and host.
                if (this.VerifyUrl(out uri))
                    cbxUrl.Text = uri.ToString();
            }

            // handle event and return
            HandleActivation();
        }// (RepairUrl)

        /// <summary>
        /// Handles the title to the main window, based on the current state.
        /// </summary>
        private void SetTitle()
        {
            string sNew = sTitle;
            if (Running())
            {
                string sWith = bRunningExclusionsActive ? " (with exclusions)" : "";
                // While running the title shows the address, plus a marker when exclusions are
                // active for the site.
                sNew = string.Format("{0}: {1}{2}", sTitle, cbxUrl.Text,sWith);
            }
            Text = sNew;
        }// (SetTitle)


        /// <summary>
        /// Handles responses to the issue of whether a site verification is
        /// running. In particular:
        /// <list type="bullet">
        /// <item><description>If it's running:</description></item>
        /// <list type="bullet">
        /// <item><description>We disable the menu vertically down to the "stop" command</description></item>
        /// <item><description>We turn on the Stop button</description></item>
        /// </list>
        /// <item><description>If it's not running:</description></item>
        /// <list type="bullet">
        /// <item><description>The URI is valid:</description></item>
        /// <list type="bullet">
        /// <item><description>Verify is on.</description></item>
        /// </list>
        /// <item><description>The URI is invalid</description></item>
        /// <list type="bullet">
        /// <item><description>Verify is off</description></item>
        /// </list>
        /// <item><description>Stop button is off</description></item>
        /// </list>
        /// </list>
        /// </summary>
        private void HandleActivation()
        {
            // related data
            bool bRunning = Running();

            // unhide and disable as appropriate
            bool bVisible = false;
            // While running, the address, the site checkbox and the exclusions button are locked
            // so the target cannot change under an active checker.
            if (bRunning)
            {
                // disable menu
                EnableMenuStrip(false);

                // disable address box and "as site" checkbox when taking
                // action, because making changes to these midstream can
                // leave the machine in an inconsistent state.
                cbxUrl.Enabled = false;
                ckbxSite.Enabled = false;
                butnExcl.Enabled = false;

                // can stop
                bVisible = true;
            }

            // there's no need to disable them when not running
            else
            {
                // disable address box and "as site" checkbox when taking
                // action, because making changes to these midstream can
                // leave the machine in an inconsistent state.
                ckbxSite.Enabled = true;
                cbxUrl.Enabled = true;

                // unable to stop; also it's helpful to enable menu here
                EnableMenuStrip(true);

                // run enabled if have url
                butnExcl.Enabled = menuActRun.Enabled = VerifyUrl();
                menuFileSaveCSV.Enabled = Results != null;
            }

            // enable stop button if running
            butnStop.Visible =
            butnStop.Enabled = bVisible;

        }// HandleActivation


        /// <summary>
        /// Empties the display and resets the action flags to be non-alerting
        /// </summary>
        private void HandleReset()
        {
            // no more nodes, no more items
            tvwLink.Nodes.Clear();
            lvwItems.Items.Clear();

            // no more details, not result
            rtbxDetails.Text = null;
            tbxHtml.Text = null;
            stripLeft.Text =
            stripRight.Text = null;

            // normal backdrop for reset time
            stripLeft.BackColor =
            stripRight.BackColor = statusStrip1.BackColor;

            // empty URI and error structures
            Checker = null;
            // Dropping the checker also discards its results, so Results returns null afterwards.
            erslt = EResults.Void;

            // application controls are back to normal
            Application.UseWaitCursor = false;

            // clean title
            SetTitle();
            HandleActivation();
        }// HandleReset


        /// <summary>
        /// Used after processing to provide a warning if there were exceptions
        /// that we squashed out during the run.
        /// </summary>
        void ExceptionWarning()
        {
            // Counts exceptions the workers caught and kept running past; nothing is shown when
            // there were none.
            int cExceptions = Checker.WorkerProcessingExceptions();
            if (cExceptions == 0)
                return;
            string sMessage = string.Format(
                "Warning: {0} exceptions occurred during processing. Notify program support.",
                cExceptions);
            MessageBox.Show(this, sMessage, "Processing Exceptions");
        }

        /// <summary>
        /// Standard steps taken when a checking process has finished,
        /// either through successful exhaustion (Complete) or manual intervention.
        /// </summary>
        /// <param name="ersltNow"></param>
        private void HandleFinish(EResults ersltNow)
        {
            // save to instance area
            erslt = ersltNow;

            // decorate finish of run
            Color backColor = statusStrip1.BackColor;
            string sText = null;
            // Void leaves the default colour and clears the text; Incomplete marks the strip
            // fuchsia; Complete shows green on success and yellow when errors were found.
            switch (erslt)
            {

                // record status at conclusion
                case EResults.Incomplete:
                    sText = "Incomplete Results";
                    backColor = Color.Fuchsia;
                    break;
                case EResults.Complete:
                    XLinkChecker.XResultSummary xrs = xlChecker.Results.Summary();
                    sText = string.Format(
                        "{0}: {1} items registered, {2} verified, {3} excluded, {4} pages parsed",
                        xrs.Success ? "Success" : "Errors",
                        xrs.cRegistrations,
                        xrs.cVerified,
                        xrs.cExcluded,
                        xrs.cPagesParsed);
                    backColor = xrs.Success ? Color.PaleGreen : Color.Yellow;
                    break;
            }
            stripRight.BackColor = backColor;
            stripRight.Text = sText;

            // force load results
            LoadResults();

            // application controls are back to normal
            Application.UseWaitCursor = false;
            SetTitle();
            // Called only after a checker existed for this run, since it reads the worker
            // exception count from Checker.
            ExceptionWarning();
            HandleActivation();
        }// HandleFinish

        /// <summary>
        /// Stops the XLinkChecker and closes the worker forms.
        /// </summary>
        private void HandleStop(bool bTerminating)
        {
            // stop unless we're not running
            if (!Running())
                return;

            // not error, incomplete results, and good to change
            stripRight.Text = "Stopping...";
            Application.UseWaitCursor = true;
            // Disabled at once so a second click cannot stop again while the checker shuts down.
            butnStop.Enabled = false;
            statusStrip1.Refresh();

            // clean up
            Checker.Stop();

            // clean out results or show them, according to the user mandate
            if (menuOptClear.Checked || bTerminating)
                HandleReset();
            else
                HandleFinish(EResults.Incomplete);
            Application.UseWaitCursor = false;
            SetTitle();

            // handle activation UI
            HandleActivation();
        }// HandleStop

        /// <summary>
        /// Starts the XLinkChecker processing, which will run in a background
        /// thread.
        /// </summary>
        private void HandleRun()
        {
            string sMsg = null;
            try
            {
                Uri uri;
                if (!VerifyUrl(out uri))
                    throw new ApplicationException(
                        "Invalid URL");

                // start up the checker; then if bUserClear is still on,
                // coordinate the display with running state
                PreserveCurrentUrl();
                // The address is saved to history before the reset; HandleReset drops the previous
                // checker, which also makes Results null until the new run finishes.
                HandleReset();
                tabRight.SelectedTab = tbpgConfig;
                // Cleared so that a limit reached on a previous run does not stop this one on its
                // first tick.
                this.bForceStop = false;

                // create the checker, and fill in the options for it
                Checker = new XLinkChecker(
                    uri,
                    cThreads,
                    this,
                    ItemDone);
                Checker.HttpTimeoutMS = cHTTPTimeout;
                Checker.SetExclusions(GetExclusions(uri));
                // Remembered so the title can show "(with exclusions)" while the run is active.
                bRunningExclusionsActive = Checker.Exclusions != null
                    && Checker.Exclusions.Count > 0;

                // HTML Text
                Checker.PreserveText = menuOptPreserve.Checked;
                Checker.FoldCase = menuOptFold.Checked;

                // limit to URL region
                Checker.LimitToURL = menuOptLimitToURL.Checked;

                // relaxed parsing
                Checker.RelaxedParsing = menuOptRelax.Checked;
                

                // start reports
                Checker.Start();

                // fine grain title and activation
                SetTitle();
                HandleActivation();
            }
            catch (Exception exc)
            {
                sMsg = exc.Message;
            }

            // informational messages
            if (sMsg != null)
                MessageBox.Show(this, sMsg, "Link Verification Start Failure");
        }


        /// <summary>
        /// Both conditions are required: a parse failure is reported as ExpectationFailed carrying
        /// an XHTMLParserException, so a genuine 417 returned by a server with no such exception is
        /// not treated as a parse failure.
        /// </summary>
        private static bool IsParseFailure(XLinkChecker.XLinkItem xli)
        {
            return
                xli.StatusCode == HttpStatusCode.ExpectationFailed &&
                xli.Exception != null &&
                xli.Exception is ZenraTra.Parsers.XHTMLParserException;
        }//IsParseFailure

        private static string WebStatusInfo(XLinkChecker.XLinkItem xli)
        {
            // Excluded items show no HTTP code at all; others show the numeric status, a colon and
            // a text name.
            if (xli.Excluded)
                return "<excluded>";

            string sCode = IsParseFailure(xli)
                ? "Parse Failure"
                : StandardHelpers.SplitPascalCase(xli.StatusCode.ToString(), false);
            return string.Format(
                "{0}:{1}",
                (int)xli.StatusCode,
                sCode);
        }// WebStatusInfo


        private static string ItemStatusInfo(XLinkChecker.XLinkItem xli)
        {
            // masters for processing
            XLinkChecker.XLinkItem.EStatus[] aeStatus = {
                XLinkChecker.XLinkItem.EStatus.ContentType,
                XLinkChecker.XLinkItem.EStatus.ContentLength,
                XLinkChecker.XLinkItem.EStatus.ContentLocation,
                XLinkChecker.XLinkItem.EStatus.ContentEncoding,
                XLinkChecker.XLinkItem.EStatus.CharacterSet,
                XLinkChecker.XLinkItem.EStatus.ProcessingException,
                XLinkChecker.XLinkItem.EStatus.Excluded,
                XLinkChecker.XLinkItem.EStatus.AccessFailure,
            };

            // return useful string
            StringBuilder sb = new StringBuilder();
            XLinkChecker.XLinkItem.EStatus eStat = xli.Status;
            foreach (XLinkChecker.XLinkItem.EStatus w in aeStatus)
            {
                // Status is a flag set; only the flags listed in aeStatus are reported, in the
                // array's order, joined by ", ".
                if ((eStat & w) > 0)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(StandardHelpers.SplitPascalCase( w.ToString(), false));
                }
            }
            return sb.ToString();
        }// ItemStatusInfo


        /// <summary>
        /// Called when an item worker is about to release an item.
        /// </summary>
        /// <param name="xldi"></param>
        private void ItemDone(XLinkChecker.XLinkDoneItem xldi)
        {
            // short out when done, because when we press the "Stop" button,
            // we don't wait for activity to halt.
            if (!Running())
                return;

            // set up list view item
            XLinkChecker.XLinkItem xli = xldi.xlPair.LinkTo;
            var lvi = new ListViewItem(new string[]{
                WebStatusInfo(xli),
                xli.Address.ToString()});

            // system exceptions highlighted more urgently than simple 404 errors
            if (IsParseFailure(xli))
            {
                lvi.BackColor = Color.Maroon;
                lvi.ForeColor = Color.Yellow;
            }
            else if (xli.StatusCode != HttpStatusCode.OK)
            {
                lvi.BackColor = Color.Pink;
            }

            // maintain the trailing buffer as a notification area vis a vis user mode
            // raise list view to current mode
            lvwItems.BeginUpdate();
            // Newest items go on top, and the list is trimmed from the bottom to cItemsDoneMax
            // entries so a long run cannot grow the view without bound.
            lvwItems.Items.Insert(0, lvi);
            if (tabRight.SelectedTab != tbpgConfig)
                tabRight.SelectedTab = tbpgConfig;

            // shorten list if necessary
            while (lvwItems.Items.Count > cItemsDoneMax)
                lvwItems.Items.RemoveAt(lvwItems.Items.Count-1);
            lvwItems.EndUpdate();
        }

        private bool Running()
        {
            return Checker != null ? Checker.Running : false;
        }// Running

        /// <summary>
        /// Called when the timer goes off. Tests for completion, for an
        /// exceeded target limit, and otherwise shows progress.
        /// </summary>
        private void HandleTimer()
        {
            // reentrant timer, protect from excess calls
            if (cTimerEntry++ > 0)
            {
                cTimerEntry--;
                return;
            }

            // test for clearance
            if (Running())
            {
                // end the transmission
                if (Checker.Exhausted())
                    HandleFinish(EResults.Complete);

                // exceed the limit
                else if (bForceStop)
                {
                    HandleStop(false);
                    MessageBox.Show(this, "Maximum target limit exceeded", "Processing Stopped");
                }

                // show progress
                else
                {
                    // procesing cusror
                    if (!Application.UseWaitCursor)
                        Application.UseWaitCursor = true;

                    // in-progress stats
                    int cInProgress = Checker.InProgress();
                    int cRegistrations = Checker.Registrations;
                    int cPagesParsed = Checker.PagesParsed;
                    stripRight.Text = string.Format("{0} items processing; {1} unique targets; {2} pages parsed",
                        cInProgress,
                        cRegistrations,
                        cPagesParsed);

                    // test for target excess
                    if (cRegistrations >= cTargetLimit)
                        bForceStop = true;
                }
            }

            // exiting here
            cTimerEntry--;
        }// (HandleTimer)


        /// <summary>
        /// Loads the current results into the tree view.
        /// </summary>
        private void LoadResults()
        {
            // busy cursor
            Cursor.Current = Cursors.WaitCursor;
            Color colForwards = Color.AliceBlue;
            Color colReverse  = Color.LemonChiffon;

            // nodes fill the display
            tvwLink.BeginUpdate();
            // Any failure while building the tree leaves it empty with the forward colour;
            // EndUpdate is outside the try so it runs in both cases.
            try
            {
                tvwLink.Nodes.Clear();
                // A checked option means forward links ("From --> To"); unchecked shows reverse
                // links.
                if (menuOptLinks.Checked)
                {
                    // forward links from the current sites
                    if (Results != null)
                        LoadResultsForwards();

                    // normal label
                    stripLeft.Text = "Direction: From --> To";
                    tvwLink.BackColor = colForwards;
                }
                else
                {
                    // reverse links to the current sites
                    if (Results != null)
                        LoadResultsReversed();

                    // reverse label
                    stripLeft.Text = "Direction: To --> From";
                    tvwLink.BackColor = colReverse;
                }
            }
            catch
            {
                tvwLink.Nodes.Clear();
                tvwLink.BackColor = colForwards;
            }

            // done, and normal display
            tvwLink.EndUpdate();

            // raise the data UI when loaded
            if (tvwLink.Nodes.Count > 0)
            {
                tabRight.SelectTab(tbpgDetails);
                // Selecting the first node raises AfterSelect, which fills the details for it.
                tvwLink.SelectedNode = tvwLink.Nodes[0];
            }

            // activationary matters
            Cursor.Current = Cursors.Default;
            HandleActivation();
        }// (LoadResults)

        /// <summary>
        /// Applies several rules to determine whether a packaged item is
        /// eligible for display in the results view.
        /// <list type="bullet">
        /// <item><description>If the X-Link-Item is dismissed as excluded,
        /// then it's ineligible for display, and we skip to the
        /// "exclusions may be displayed" test which is the last one.
        /// </description></item>
        /// <item><description>If the X-Link-Item was yet to be completed, and
        /// the "you may display incomplete entries" checkbox isn't checked,
        /// the X-Link-Item is rejected because it's incomplete.
        /// </description></item>
        /// <item><description>If the X-Link-Item was verified as excluded, but
        /// the display mode doesn't permit display of the exclusions, then
        /// the link item is not eligible.
        /// </description></item>
        /// </list>
        /// </summary>
        /// <param name="xli">link item under test</param>
        /// <returns></returns>
        bool CheckEligibility( XLinkChecker.XLinkItem xli )
        {
            // put aside for display
            bool eligible = xli.Completed;

            // remove hard-core exclusions
            bool exc = xli.Excluded;
            // Excluded items are treated as complete so that they bypass the incomplete test and
            // are governed only by the Show Excluded option below.
            if ( exc )
                eligible = true;

            // test for incomplete or excluded housekeeping
            bool bShow =
                (eligible || menuOptShowInc.Checked) &&     // completed, or OK to show?
                (!exc || menuOptShowExcluded.Checked);      // excluded, or OK to show?

            return bShow;
        }




        /// <summary>
        /// Loads the treeview with forwards results. Note the followng steps:
        /// <list type="number">
        /// <item><description>Place the master list of pages parsed into the tree view
        /// <list type="bullet">
        /// <item><description>return if no results</description></item>
        /// <item><description>foreach entry in list
        /// <list type="bullet">
        /// <item><description>don't count illegal anchors, or incomplete items unless demanded</description></item>
        /// <item><description>blue-blue</description></item>
        /// <item><description>add color flourishes for treeview branches</description></item>
        /// <item><description>add detail nodes</description></item>
        /// </list>
        /// </description></item>
        /// </list>
        /// </description></item>
        /// </list>
        /// </summary>
        private void LoadResultsForwards()
        {
            // master list of what we parsed
            var lst = Results.ItemList(XLinkChecker.XLinkItem.EType.WebPage);
            foreach (XLinkChecker.XLinkItem xli in lst)
            {
                // include with checkbox
                if ( CheckEligibility(xli) )
                {
                    // display only items from our domain
                    // (XLinkPair examination is an expensive way to proceed here)
                    if ( !xli.IsDifferentRoot(Results.LimitToURL) )
                    {
                        // root in tree
                        TreeNode tnRoot = new TreeNode(
                            xli.ToString());
                        tvwLink.Nodes.Add(tnRoot);
                        tnRoot.Tag = xli;
                        DecorateNode(tnRoot);

                        // children in tree
                        // errors in anchor highlight (red text)
                        int cSubError = 0;
                        var lstSub = Results.ItemLinkageList(xli, false, false);    // from, not to
                        foreach ( XLinkChecker.XLinkItem xliSub in lstSub )
                        {
                            // include with checkbox
                            if ( CheckEligibility(xliSub) )
                            {
                                // create child node for tree
                                TreeNode tnSub = new TreeNode(xliSub.ToString());
                                tnSub.Tag = xliSub;

                                // increment error count
                                if ( !xliSub.Excluded && xliSub.StatusCode != HttpStatusCode.OK )
                                    cSubError++;
                                DecorateNode(tnSub);

                                // add child
                                tnRoot.Nodes.Add(tnSub);
                            }
                        }

                        // highlight with error count
                        if ( cSubError > 0 )
                            tnRoot.ForeColor = Color.Maroon;
                    }
                }
            } // next lstRoot
        }// (LoadResultsForwards)



        /// <summary>
        /// Loads the treeview with reverse results:
        /// <list type="number">
        /// <item><description>Place the master list of targets into the tree view
        /// <list type="bullet">
        /// <item><description>terminate if no results</description></item>
        /// <item><description>foreach entry in list</description></item>
        /// <item><description>include with checkbox</description></item>
        /// <item><description>tree node for item</description></item>
        /// <item><description>list of linkages from this target</description></item>
        /// <item><description>foreach target entry
        /// <list type="bullet">
        /// <item><description>include with checkbox</description></item>
        /// <item><description>create tree node</description></item>
        /// <item><description>attach decoration info</description></item>
        /// <item><description>add the decoration</description></item>
        /// </list>
        /// </description></item>
        /// </list>
        /// </description></item>
        /// </list>
        /// </summary>
        private void LoadResultsReversed()
        {
            // master list of targets we gathered
            var lstRoot = Results.ItemList(XLinkChecker.XLinkItem.EType.Any);
            foreach (XLinkChecker.XLinkItem xli in lstRoot)
            {
                // include with checkbox
                if ( CheckEligibility(xli) )
                {
                    // tree node for item
                    TreeNode tnRoot = new TreeNode(
                        xli.ToString());
                    tvwLink.Nodes.Add(tnRoot);
                    tnRoot.Tag = xli;
                    DecorateNode(tnRoot);

                    // list of linkages to this target
                    var lstSub = Results.ItemLinkageList(xli, true, false);     // "to", not "from"
                    foreach (XLinkChecker.XLinkItem xliSub in lstSub)
                    {
                        // include with checkbox
                        if ( CheckEligibility(xliSub) )
                        {
                            // create tree node
                            TreeNode tnSub = new TreeNode(xliSub.ToString());
                            tnSub.Tag = xliSub;

                            // decoration info for assocated anchor tag
                            DecorateNode(tnSub);

                            // add as child
                            tnRoot.Nodes.Add(tnSub);
                        }

                    }
                }
            }
        }// (LoadResultsReverse)

        /// <summary>
        /// Decorates a tree node based on the return status of the HTTP GET
        /// used to examine it (or its page).
        /// </summary>
        /// <param name="tndNode"></param>
        void DecorateNode(TreeNode tndNode)
        {
            // default values
            Color colArrow = tvwLink.ForeColor;
            ETreeImage eti = ETreeImage.WebPage;

            // reset colors
            var xli = tndNode.Tag as XLinkChecker.XLinkItem;
            if ( xli != null )
            {
                // exception is bad news
                if (xli.Exception != null )
                {
                    colArrow = Color.Brown;
                    if (IsParseFailure(xli))
                        eti = ETreeImage.ParseError;
                }

                // graye exclusion
                else if (xli.Excluded)
                    colArrow = Color.Gray;

                // red is "other than success"
                else if (xli.StatusCode != HttpStatusCode.OK)
                    colArrow = Color.Red;
            }
            tndNode.ForeColor = colArrow;


            // select image index
            if (eti == ETreeImage.WebPage)
            {
                // video if it's a mime item
                if (xli.Excluded)
                    eti = ETreeImage.Excluded;
                else if (!xli.Completed)
                    eti = ETreeImage.Incomplete;
                else if (!xli.Verified)
                    eti = ETreeImage.NotFound;
                else if (xli.ItemType == XLinkChecker.XLinkItem.EType.MimeItem)
                    eti = ETreeImage.MimeItem;
            }
            // The enum value is used directly as the image index, so the order of ETreeImage must
            // match the order of the tree view's image list.
            tndNode.SelectedImageIndex =
            tndNode.ImageIndex = (int)eti;

        }// (DecorateNode)

        /// <summary>
        /// Attaches a propery, which is to say, a name and property string
        /// pair, to the RTF within a builder. Note that unlike the other forms
        /// of propline, this one always attaches an end-of-entry newline to
        /// the work string when the RTF text is complete.
        /// </summary>
        /// <param name="sProp"></param>
        /// <param name="sValue"></param>
        /// <param name="rtfbld"></param>
        void propline(string sProp, string sValue, ref RTFBuilder rtfbld,
            bool bEOL)
        {
            // A null value is written as an empty string, so missing header fields still produce a
            // labelled line.
            if (sValue == null)
                sValue = "";
            rtfbld.Mark();
            rtfbld.Bold();
            // sProp is passed as a format string, so callers must not put braces in property
            // names; all callers here use fixed labels.
            rtfbld.AppendFormat(sProp);
            rtfbld.Unmark();
            rtfbld.Append(": ");
            rtfbld.Append(sValue);
            rtfbld.Tab();
            if (bEOL)
                rtfbld.NewLine();
            else
                rtfbld.Tab();
        }// (propline)
        void propline(string sProp, string sValue, ref RTFBuilder rtfbld)
        {
            propline(sProp, sValue, ref rtfbld, true);
        }

        /// <summary>
        /// Handles the display of a proper node under the present arrangement.
        /// This includes two steps:
        /// <list type="number">
        /// <item><description>HTTP data is packaged into the rich text box.</description></item>
        /// <item><description>If the human being has chosen to preserve text,
        /// it's compressed in some way and added to the text box on the right.</description></item>
        /// </list>
        /// </summary>
        void SelectNode()
        {
            // the xli packet holds the target information
            string sRTF = null;
            string sText = null;
            TreeNode tnd = tvwLink.SelectedNode;
            // With no selection or a tag of another type, the details and text boxes are cleared.
            XLinkChecker.XLinkItem xli = tnd == null
                ? null
                : tnd.Tag as XLinkChecker.XLinkItem;

            // process returned information into detail
            if (xli != null)
            {
                // text to be saved, should be preserved
                if (menuOptPreserve.Checked)
                    sText = CompressText(xli);

                // exception string
                string sException = xli.Exception == null
                    ? "<none>"
                    : xli.Exception.Message;

                // build structured text in display
                RTFBuilder rtfbld = new RTFBuilder();

                propline("URL", xli.Address.ToString(), ref rtfbld);
                propline("Type", StandardHelpers.SplitPascalCase(xli.ItemType.ToString(), false), ref rtfbld);
                propline("HTTP result", WebStatusInfo(xli), ref rtfbld);
                propline("Content type", xli.ContentType, ref rtfbld);
                propline("Content length", xli.ContentLength.ToString(), ref rtfbld);
                propline("Content location", xli.ContentLocation, ref rtfbld);
                propline("Characer set", xli.CharacterSet, ref rtfbld);
                propline("Status information", ItemStatusInfo(xli), ref rtfbld);
                propline("Processing exception", sException, ref rtfbld);

                // rich text conversion
                sRTF = rtfbld.ToString();
            }

            // select details node always
            if (tabRight.SelectedTab != tbpgDetails)
                tabRight.SelectedTab = tbpgDetails;

            // show item details
            rtbxDetails.Rtf = sRTF;

            // show text, which may be blanked
            tbxHtml.Text = sText;
        }// SelectNode


        void HandleApplicationExit()
        {
            // tell the sons that it's time, then save application state
            HandleStop(true);
            // Stopping first with bTerminating set clears the display before the settings are
            // saved.
            SetApplicationSettings();

        }// (HandleApplicationExit)


        /// <summary>
        /// Saves the present string into the address combobox, then moves it
        /// to the top of the stack, thereby keeping the entire URL history
        /// intact.
        /// </summary>
        void PreserveCurrentUrl()
        {
            string sCurrent = cbxUrl.Text.Trim();

            // search array for existing string
            int iCur = 0;
            for (; iCur < cbxUrl.Items.Count; iCur++)
            {
                String sCheck = (string)cbxUrl.Items[iCur];
                // The match ignores case; a matching entry is removed and re-added at the top with
                // the casing just typed, so history holds no case-only duplicates.
                if (String.Compare(sCurrent, sCheck, true)==0)
                    break;
            }

            // in fiddle zone
            cFiddle++;
            cbxUrl.BeginUpdate();

            // only delete what was there
            if (iCur < cbxUrl.Items.Count)
                cbxUrl.Items.RemoveAt(iCur);

            // as new item on the top
            cbxUrl.Items.Insert(0, sCurrent);
            if (iCur < cbxUrl.Items.Count)
                cbxUrl.Text = sCurrent;

            // history is limited to arbitrary length
            while (cbxUrl.Items.Count > cUrlSave)
                cbxUrl.Items.RemoveAt(cbxUrl.Items.Count - 1);

            // done with fiddles
            cbxUrl.EndUpdate();
            cFiddle--;

        }// (PreserveCurrentUrl)

        void ClearUrlHistory()
        {
            // it's a fiddle
            cFiddle++;
            cbxUrl.BeginUpdate();

            // history starts over with the default address
            cbxUrl.Items.Clear();
            cbxUrl.Items.Add(sUrlDefault);
            // Selecting index 0 also puts the default address into the edit box.
            cbxUrl.SelectedIndex = 0;

            // done with fiddles
            cbxUrl.EndUpdate();
            cFiddle--;
        }// (ClearUrlHistory)


        /// <summary>
        /// Obtains exclusion list for the site
        /// </summary>
        ExclusionItemList GetExclusions(Uri uri)
        {
            Debug.Assert(uri != null);
            // Exclusions are keyed by the full lowercased URI string, so case differences in the
            // address share an entry while a different path or a missing trailing slash does not;
            // GetExclusions and SetExclusions must build the key the same way.
            string ssite = uri.ToString().ToLower();
            ExclusionItemList xilst;
            // Returns null when the site has no entry, which the checker and dialog receive as no
            // exclusions.
            if (Exclusions.TryGetValue(ssite, out xilst))
                return xilst;
            else
                return null;
        }// GetExclusions

        void SetExclusions(Uri uri, ExclusionItemList xilst)
        {
            Debug.Assert(uri != null);
            string ssite = uri.ToString().ToLower();
            Exclusions[ssite] = xilst;
        }// SetExclusions



        /// <summary>
        /// Postures the exclusion dialog box
        /// </summary>
        void HandleExclusions()
        {
            // bombs widely from here
            string sMsg = null;
            try
            {
                // establish site
                Uri uri = null;
                if (!VerifyUrl(out uri))
                    throw new ApplicationException(
                        "invalid URI for exclusion handling");

                // obtain exclusion list for the site
                ExclusionItemList xilst = GetExclusions(uri);

                // record any changes
                using (FormExclude fe = new FormExclude(uri))
                {
                    fe.ExclusionList = xilst;
                    // The edited list is stored only when the dialog closes with OK; cancelling
                    // leaves the saved list untouched.
                    if (fe.ShowDialog() == DialogResult.OK)
                        SetExclusions(uri, fe.ExclusionList);
                }
            }
            catch (Exception exc)
            {
                sMsg = exc.Message;
            }
            if (sMsg != null)
                MessageBox.Show(this, sMsg, "Error in Exclusions");
        }// HandleExclusions


        void HandleHelpAbout()
        {
            using (FormAbout fa = new FormAbout())
            {
                fa.ShowDialog();
            }
        }// (HandleHelpAbout)


        /// <summary>
        /// Tests the HTML parsing machinery by checking the default URL with a
        /// single thread, then displaying the results.
        /// </summary>
        void HandleTest()
        {
            string sMsg = null;
            try
            {
                // create checker
                Uri uri = new Uri(sUrlDefault);
                Checker = new XLinkChecker(uri,1);
                Checker.HttpTimeoutMS = cHTTPTimeout;
                Checker.Start();

                // block until checking is complete
                while (!Checker.Exhausted())
                    Thread.Sleep(1000);

                // load from the statistics
                LoadResults();
            }
            catch (Exception exc)
            {
                sMsg = exc.Message;
            }
            finally
            {
                // The checker is stopped even when the run threw; it stays assigned afterwards so
                // its results remain loadable.
                if (Checker != null)
                    Checker.Stop();
            }

            // exception condition
            if (sMsg != null)
                MessageBox.Show(this, sMsg, "Test Failed");
        }



        /// <summary>
        /// Called by SelectNode when it manages to obtain a plausible text
        /// string out of an HTTP pull. We compress out all of the white space
        /// down to one line delimetration per block of white space.
        /// </summary>
        /// <param name="xli"></param>
        /// <returns></returns>
        string CompressText(XLinkChecker.XLinkItem xli)
        {
            // Returns null when no text was kept, which blanks the text box in SelectNode.
            if (xli == null || !xli.TextAvailable)
                return null;

            // skip all but one white space 
            StringBuilder sb = new StringBuilder();
            int cWhite = 0;
            string s = xli.Text;
            for ( int ich = 0; ich < s.Length; ich++)
            {
                char ch = s[ich];
                if (Char.IsWhiteSpace(ch))
                {
                    // Every run of white space, including line breaks, collapses to one space; "a
                    // \r\n\t b" becomes "a b".
                    if (cWhite++ == 0)
                        sb.Append(' ');
                }
                else
                {
                    cWhite = 0;
                    sb.Append(ch);
                }
            }

            // return the stripped string
            return sb.ToString();
        }// CompressText


        /// <summary>
        /// Called after a new option setting to show or hide the text box,
        /// adjusting the split box to match the option.
        /// </summary>
        void HandleHtmlText()
        {
            // turn text box on
            bool bPreserve = menuOptPreserve.Checked;
            bool bVisP = tbxHtml.Visible;
            tbxHtml.Visible = bPreserve;

            // make split box visible for incoming preserve
            if (bPreserve && !bVisP)
            {
                splitRight.IsSplitterFixed = false;
                splitRight.Panel2Collapsed = false;
                splitRight.SplitterDistance = splitRight.Height / 2;
            }

            // completely fix the split box when incoming text is gone
            else if ( !bPreserve )
            {
                // With preserving off the lower panel is collapsed and the splitter locked,
                // leaving the details box the full height.
                splitRight.Panel2Collapsed = true;
                splitRight.IsSplitterFixed = true;
                splitRight.SplitterDistance = splitRight.Height;
            }

        }// HandleHtmlText

        public void LaunchBrowserProcess(string sUrl)
        {
            // use Firefox path if requested and available
            bool bFirefox = menuOptFirefox.Enabled && menuOptFirefox.Checked;

            string sMsg = null;
            try
            {
                // Firefox is used only when it was detected at start-up, which is what enables the
                // menu item, and the option is checked.
                if (bFirefox)
                {
                    string sArg;
                    string sExe = FirefoxDetector.MozillaInvoke(sUrl, true, out sArg);
                    Process.Start(sExe, sArg);
                }
                else
                    Process.Start(sUrl);
            }
            catch (Exception exc)
            {
                sMsg = exc.Message;
            }
            if (sMsg != null)
                MessageBox.Show(sMsg, "Error Launching Browser");
        }// LaunchBrowserProcess

        void BuildTargetLimitMenu()
        {
            // Builds one item per power of ten from the minimum to the maximum: 100, 1,000,
            // 10,000, 100,000 and 1,000,000; the next step, 10,000,000, ends the loop and still
            // fits in an int.
            for ( int ilim=cTargetLimitMin; ilim <= cTargetLimitMax; ilim *= 10)
            {

                ToolStripMenuItem tsmi = new ToolStripMenuItem(ilim.ToString());
                tsmi.Tag = ilim;
                tsmi.Click += menuOptLimitItemClicked;
                menuOptLimit.DropDownItems.Add(tsmi);
            } // next menu item

            // check marked one
            SyncTargetLimitMenu();

        }// BuildTargetLimitMenu

        private void SyncTargetLimitMenu()
        {
            foreach (ToolStripMenuItem tsmi in menuOptLimit.DropDownItems)
            {
                // Tags are boxed ints; a saved limit that is not one of the menu values checks no
                // item but is still used as the limit.
                int lim = (int)tsmi.Tag;
                tsmi.Checked = (lim == cTargetLimit);
            } // next menu item

        }// (SyncTargetLimitMenu)

        /// <summary>
        /// Builds the timeout menu.
        /// </summary>
        void BuildTimeoutMenu()
        {
            // Cleared first so that rebuilding never duplicates items.
            menuOptTimeout.DropDownItems.Clear();

            // table of menu options
            List<PairTimeout> aTimeout = new List<PairTimeout>();
            // -1 is the "Default" entry and matches cHTTPTimeout's initial value, so a fresh start
            // checks it.
            aTimeout.Add(new PairTimeout(-1, "Default"));
            aTimeout.Add(new PairTimeout(5000, "5 seconds"));
            aTimeout.Add(new PairTimeout(10000, "10 seconds"));
            aTimeout.Add(new PairTimeout(15000, "15 seconds"));
            aTimeout.Add(new PairTimeout(20000, "20 seconds"));

            foreach (var pr in aTimeout)
            {

                // menu item
                ToolStripMenuItem tsmi = new ToolStripMenuItem(pr.Item2);
                tsmi.Tag = pr.Item1;
                tsmi.Click += menuOptTimeoutItemClicked;
                menuOptTimeout.DropDownItems.Add(tsmi);

            } // next menu item

            // check marked one
            SyncTimeoutMenu();

        }// BuildTimeoutMenu

        private void SyncTimeoutMenu()
        {
            foreach (ToolStripMenuItem tsmi in menuOptTimeout.DropDownItems)
            {
                // Tags must hold boxed ints, as set in BuildTimeoutMenu.
                int timeout = (int)tsmi.Tag;
                tsmi.Checked = (timeout == cHTTPTimeout);
            } // next menu item

        }// (SyncTimeoutMenu)


        /// <summary>
        /// Called after the ctor and after a Reset to -ENABLE the menu options-
        /// that could change the user interface in a way that would disturb the
        /// flow of the application.
        /// </summary>
        void EnableMenuStrip(bool bEnable)
        {
            EnableMenuStrip(bEnable, 0, menuStrip1.Items);
        } // EnableMenuStrip

        /// <summary>
        /// Processes the menu level for iLevel maintenance
         /// </summary>
        void EnableMenuStrip(bool bEnable, int iLevel,
            ToolStripItemCollection coll)
        {
            foreach (ToolStripItem tsi in coll)
            {
                ToolStripMenuItem tsmi = tsi as ToolStripMenuItem;
                // Top-level menu titles stay enabled; only nested items are toggled, and the Stop
                // item always gets the opposite state of the rest.
                if (tsi != null && iLevel > 0)
                {
                    bool bStop = (tsmi == menuActStop);
                    tsmi.Enabled = bStop ? !bEnable : bEnable;
                }
                EnableMenuStrip(bEnable, iLevel+1, tsmi.DropDownItems);
            }
        }// EnableMenuStrip

        /// <summary>
        /// Code to be executed when a target limit item is clicked in the menu
        /// </summary>
        void menuOptLimitItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            cTargetLimit = (int)tsmi.Tag;
            SyncTargetLimitMenu();

        }//  menuOptLimitItemClicked


        /// <summary>
        /// Code to be executed when a timeout limit item is clicked in the menu
        /// </summary>
        void menuOptTimeoutItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            cHTTPTimeout = (int)tsmi.Tag;
            SyncTimeoutMenu();

        }// (menuOptTimeoutItemClicked)


        /// <summary>
        /// Obtains thread count display menu index
        /// </summary>
        int GetThreadMenuIndex( ToolStripMenuItem tsmiParm)
        {
            // menu matchups
            int iMnu = 0;
            foreach (ToolStripMenuItem tsmi in menuOptThreads.DropDownItems)
            {
                // Matches by reference, and the position found indexes aiMenuThreads.
                if (Object.ReferenceEquals(tsmiParm, tsmi))
                    return iMnu;
                iMnu++;
            }

            // fail
            return -1;
        }// GetThreadMenuIndex

        /// <summary>
        /// Syncs thread count menu
        /// </summary>
        void SyncThreadMenus()
        {
            // menu matchups
            int iMnu = 0;
            foreach (ToolStripMenuItem tsmi in menuOptThreads.DropDownItems)
            {
                int c = aiMenuThreads[iMnu++];
                tsmi.Checked = (c == cThreads);
            }
        }// SyncThreadMenus

        /// <summary>
        /// Reads the thread counts from the tags of the thread menu items.
        /// </summary>
        void CaptureThreadMenus()
        {
            // Rebuilds the thread table from the menu item tags, replacing the built-in fallback
            // array; SyncThreadMenus and menuOptThreads1_Click index this array in parallel with
            // the menu items, so its length must equal the item count.
            aiMenuThreads = new int[menuOptThreads.DropDownItems.Count];
            for (int iMnu = 0; iMnu < aiMenuThreads.Length; iMnu++)
            {
                ToolStripMenuItem tsmi = (ToolStripMenuItem)menuOptThreads.DropDownItems[iMnu];
                // Each tag must be a string holding an integer; anything else aborts loading with
                // ApplicationException.
                string sMnu = (string)tsmi.Tag;
                int c = -1;
                if (!Int32.TryParse(sMnu, out c))
                    throw new ApplicationException(
                        "thread menu tag format invalid");
                aiMenuThreads[iMnu] = c;
            } // next iMnu
        }//


        /// <summary>
        /// Saves the verification database as as CSV file, for use with a
        /// spreadsheet.
        /// </summary>
        void SaveDatabaseAsCSV()
        {
            // Nothing is offered while a run is active or before any run, because Results is null
            // then.
            if (Results == null)
                return;
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "Save Link Database as CSV File";
                sfd.Filter = "CSV Files (*.csv)|*.csv";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                    SaveCSVFile(sfd.FileName);

            } // using sfd

        }// SaveDatabaseAsCSV

        void SaveCSVFile( string sfnCSV )
        {
            if (Results == null)
                return;

            // informational messages
            string sMsg = null;

            // definitions for simple CSV output
            string sElement = "\"{0}\"";
            string sDelim = ",";
            string sEOL = "\n";     // line feed, not carriage return

            try
            {
                // FileMode.Create truncates any existing file of the same name.
                using (FileStream fs = new FileStream(sfnCSV, FileMode.Create))
                {
                    using (TextWriter tw = new StreamWriter(fs))
                    {
                        // The header row is written with WriteLine, while each data row below ends
                        // with the bare line feed in sEOL.
                        tw.WriteLine("Status Code,Link Source,Link Target,Content Type,Content Length,Error/Exception");

                        // One row per link pair, giving the target's details alongside both ends
                        // of the link.
                        var pairs = Results.SortedPairCollection(false);
                        foreach (XLinkChecker.XLinkPair lp in pairs)
                        {
                            string sFrom = lp.LinkFrom.ToString();
                            string sTo = lp.LinkTo.ToString();
                            // Each field is wrapped in double quotes; a null value, such as a
                            // missing exception message, is written as an empty quoted field.
                            tw.Write(sElement, lp.LinkTo.StatusCode);           tw.Write(sDelim);
                            tw.Write(sElement, sFrom);                          tw.Write(sDelim);
                            tw.Write(sElement, sTo);                            tw.Write(sDelim);
                            tw.Write(sElement, lp.LinkTo.ContentType);          tw.Write(sDelim);
                            // The status code is formatted as an enum, so the column holds its
                            // name rather than its number.
                            tw.Write(sElement, lp.LinkTo.ContentLength);        tw.Write(sDelim);
                            tw.Write(sElement, lp.LinkTo.Exception == null ? null : lp.LinkTo.Exception.Message); tw.Write(sEOL);
                        } // next lp

                        // clean up
                        tw.Flush();
                        tw.Close();
                    } // using tw

                }  // using fs
            }
            catch (Exception exc)
            {
                sMsg = exc.Message;
            }

            // informational messages
            if (sMsg != null)
                MessageBox.Show(this, sMsg, "Error Saving CSV File");
        }// SaveCSVFile


        // 
        // application settings save and restore
        // 

        /// <summary>
        /// Loads settings from the application object into local options that
        /// can be changed.
        /// </summary>
        void GetApplicationSettings()
        {
            CurrentConfiguration = Configurator.Load();
            cThreads = CurrentConfiguration.OptionThreads;
            cTargetLimit = CurrentConfiguration.OptionLimit;
            cHTTPTimeout = CurrentConfiguration.OptionHTTPTimeout;
            menuOptLinks.Checked = CurrentConfiguration.OptionForward;
            menuOptClear.Checked = CurrentConfiguration.OptionClear;
            menuOptShowInc.Checked = CurrentConfiguration.OptionShowInc;
            menuOptPreserve.Checked = CurrentConfiguration.OptionKeepText;
            menuOptFold.Checked = CurrentConfiguration.OptionFoldCase;
            menuOptRelax.Checked = CurrentConfiguration.OptionRelaxed;
            menuOptLimitToURL.Checked = CurrentConfiguration.OptionsLimitToURL;
            menuOptShowExcluded.Checked = CurrentConfiguration.ShowExcluded;
            bool bFirefox = CurrentConfiguration.OptionFirefox;
            string sFox = FirefoxDetector.MozillaPath();
            // The Firefox option is shown and enabled only when a Firefox path is found; the saved
            // check state is restored either way.
            menuOptFirefox.Visible = menuOptFirefox.Enabled = sFox != null;
            menuOptFirefox.Checked = bFirefox;

            // HTTP User Agent String
            if (!String.IsNullOrEmpty(CurrentConfiguration.UserAgentString))
                XLinkChecker.XLinkHttpGetter.UserAgentString = CurrentConfiguration.UserAgentString;

            // load ComboBox from saved values
            LoadSitesSettings();

        }// GetApplicationSettings


        void SetApplicationSettings()
        {
            CurrentConfiguration.OptionThreads = cThreads;
            CurrentConfiguration.OptionLimit = cTargetLimit;
            CurrentConfiguration.OptionHTTPTimeout = cHTTPTimeout;
            CurrentConfiguration.OptionForward = menuOptLinks.Checked;
            CurrentConfiguration.OptionClear = menuOptClear.Checked;
            CurrentConfiguration.OptionShowInc = menuOptShowInc.Checked;
            CurrentConfiguration.OptionKeepText = menuOptPreserve.Checked;
            CurrentConfiguration.OptionFoldCase = menuOptFold.Checked;
            CurrentConfiguration.OptionFirefox = menuOptFirefox.Checked;
            CurrentConfiguration.OptionRelaxed = menuOptRelax.Checked;
            CurrentConfiguration.OptionsLimitToURL = menuOptLimitToURL.Checked;
            CurrentConfiguration.ShowExcluded = menuOptShowExcluded.Checked;
            CurrentConfiguration.SiteList = StoreSitesSettings();


            // save
            string sMsg = "SiteVerify configuration: internal error while saving configuration: {0}";
            string excmsg = null;
            // A failed save is raised as ApplicationException; this runs while the form is
            // closing.
            if (!CurrentConfiguration.Save(out excmsg))
                throw new ApplicationException(
                    string.Format(sMsg, excmsg));

        }// SetApplicationSettings

        /// <summary>
        /// Stores the Combobox sites list to the string list variable, and
        /// uses that variable to set the configurator settings.
        /// </summary>
        /// <returns></returns>
        StringList StoreSitesSettings()
        {
            StringList sl = new StringList();
            foreach (object o in cbxUrl.Items)
            {
                // Every item added to the combobox is a string, so the cast holds.
                sl.Add((string)o);
            }
            return sl;
        }//

        /// <summary>
        /// Loads the string list variable into the Combobox. Guarantees that
        /// there's a non-empty combobox afterward.
        /// </summary>
        void LoadSitesSettings()
        {
            // get the string list and ensure content
            StringList slUrls = CurrentConfiguration.SiteList;
            // Guarantees at least one entry, so setting SelectedIndex to 0 below is always valid.
            if (slUrls == null || slUrls.Count == 0)
            {
                slUrls = new StringList();
                slUrls.Add(sUrlDefault);
            }

            // load the ComboBox
            foreach ( string s in slUrls )
                cbxUrl.Items.Add(s);
            cbxUrl.SelectedIndex = 0;
        }//StringList LoadSitesSettings

        /// <summary>
        /// Checks to see if the user has accepted the license agreement in
        /// the SiteVerify sense of the word. If not, we start the license
        /// agreement dialog box and process it. If the result is no, we
        /// close the program.
        /// </summary>
        void HandleEULA()
        {
            if (!CurrentConfiguration.acceptEULA)
            {
                // bounce off the call to the main window, then handle the dialog box
                Show();
                FormEula fe = new FormEula();
                DialogResult dr = fe.ShowDialog(this);
                    // The acceptance is stored on the configuration object, so it is written out
                    // with the other settings by SetApplicationSettings when the form closes.
                    CurrentConfiguration.acceptEULA = dr == DialogResult.OK;
                fe.Dispose();
            }

            // terminating state
            if (!CurrentConfiguration.acceptEULA)
                Close();
        }// HandleEULA


        #region Main Form Event Handlers

        /// <summary>
        /// Event handler that initializes the screen when the form loads.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormVerify_Load(object sender, EventArgs e)
        {
            HandleLoad();
        }// (FormVerify_Load)




        /// <summary>
        /// Event handler for the form activating/reactivating; nothing to do.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormVerify_Activated(object sender, EventArgs e)
        {
        }


        #endregion
        #region Main Menu



        /// <summary>
        /// Code to be executed when the "Run" option is chosen from the menu.
        /// Note the call to RepairUrl -before- HandleRun
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuActRun_Click(object sender, EventArgs e)
        {
            // Repairing first lets HandleRun verify and store the corrected address.
            RepairUrl();
            HandleRun();
        }//


        /// <summary>
        /// Code to be executed when the "Test" option is chosen from the menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuActTest_Click(object sender, EventArgs e)
        {
            HandleTest();

        }//


        /// <summary>
        /// Code to be executed when the Exit option is chosen from the menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuFileExit_Click(object sender, EventArgs e)
        {
            Close();

        }//


        #endregion // Main Menu


        #region Main Area Event Handlers



        /// <summary>
        /// Event handler for the tree view, handling an "after select" event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwLink_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectNode();
        }//


        #endregion


        #region Left Area Event Handlers



        /// <summary>
        /// Code to be executed when the Address bar leaves focus for any old
        /// place at all. The point here is to repair the URL that was typed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbxUrl_Leave(object sender, EventArgs e)
        {
            RepairUrl();
        }//



        #endregion


        #region Timer Event Handling




        /// <summary>
        /// Event handler for a timer kick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            HandleTimer();

        } // timer1_Tick



        #endregion






        /// <summary>
        /// Event handler for the reset menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuActReset_Click(object sender, EventArgs e)
        {
            HandleReset();

        } // (menuActReset_Click)

        private void butnStop_ButtonClick(object sender, EventArgs e)
        {
            HandleStop(false);
        }

        private void menuActStop_Click(object sender, EventArgs e)
        {
            HandleStop(false);
        }

        /// <summary>
        /// Event handler for check/uncheck/clicking
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuOptLinks_Click(object sender, EventArgs e)
        {
            // if menuItem is checked, we use "to my domain" 
            //              if not, we search "from my domain" and report
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;
            menuOptLinks.Checked = !menuOptLinks.Checked;
            LoadResults();
        }



        /// <summary>
        /// Event handler for clicking the "Show Incomplete Items" checkable
        /// menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuOptShowInc_Click(object sender, EventArgs e)
        {
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;
            menuOptShowInc.Checked = !menuOptShowInc.Checked;
            LoadResults();
        }//

        private void menuOptShowExcluded_Click(object sender, EventArgs e)
        {
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;
            menuOptShowExcluded.Checked = !menuOptShowExcluded.Checked;
            LoadResults();
        }

        private void menuOptPreserve_Click(object sender, EventArgs e)
        {
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;
            menuOptPreserve.Checked = !menuOptPreserve.Checked;
            HandleHtmlText();
        }// (menuOptPreserve_Click)


        private void menuOptFold_Click(object sender, EventArgs e)
        {
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;
            menuOptFold.Checked = !menuOptFold.Checked;
        }// (menuOptFold_Click)

        private void menuOptClearHist_Click(object sender, EventArgs e)
        {
            ClearUrlHistory();

        }// (menuOptClearHist_Click)

        private void menuOptFirefox_Click(object sender, EventArgs e)
        {
            menuOptFirefox.Checked = !menuOptFirefox.Checked;
            HandleActivation();
        }//

        private void menuOptRelax_Click(object sender, EventArgs e)
        {
            menuOptRelax.Checked = !menuOptRelax.Checked;
            HandleActivation();

        }//

        private void menuOptLimitToURL_Click(object sender, EventArgs e)
        {
            menuOptLimitToURL.Checked = !menuOptLimitToURL.Checked;
            HandleActivation();

        }//

        /// <summary>
        /// Runs a repair to see if the URL now has a slash on it, which we
        /// omitted to save some keystrokes. Rather than do it every time
        /// the control is changed, we leave this as a manual move by the
        /// user.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckbxSite_CheckedChanged(object sender, EventArgs e)
        {
            // unless we're setting it programatically
            if (cFiddle > 0)
                return;

            RepairUrl();
        }//


        /// <summary>
        /// Launches a Web browser when a user manually clicks a link in the
        /// details box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rtbxDetails_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            LaunchBrowserProcess(e.LinkText);
        }// (rtbxDetails_LinkClicked)





        /// <summary>
        /// Cycles through the menu items for threads looking for a match on the
        /// sender object address condition. The way this is set up, we have a
        /// common path for all of the menu threads event handlers that we have
        /// to create; the sender object indicates which event handler is
        /// actually there, and that code is used to set the number of threads
        /// used.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuOptThreads1_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            if (tsmi == null)
                return;
            int ix = GetThreadMenuIndex(tsmi);
            // A sender not found among the thread items leaves cThreads unchanged but still
            // resyncs the check marks.
            if (ix >= 0)
                cThreads = aiMenuThreads[ix];
            SyncThreadMenus();
        }// menuOptThreads1_Click


        /// <summary>
        /// Handles saving the CSV file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveAsCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveDatabaseAsCSV();
        }// (saveAsCSVToolStripMenuItem_Click)





        private void menuOptClear_Click(object sender, EventArgs e)
        {
            menuOptClear.Checked = !menuOptClear.Checked;
        }// (menuOptClear_Click)








        private void FormVerify_FormClosing(object sender, FormClosingEventArgs e)
        {
            HandleApplicationExit();
        }



        private void FormVerify_KeyDown(object sender, KeyEventArgs e)
        {
            Trace.WriteLine(string.Format("FormVerify: key {0}", e.KeyCode));
        }



        private void cbxUrl_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void menuHelpAbout_Click(object sender, EventArgs e)
        {
            HandleHelpAbout();
        }


        private void menuHelpGuide_Click(object sender, EventArgs e)
        {
            StartHelpBrowser();
        }

        private void butnExcl_Click(object sender, EventArgs e)
        {
            HandleExclusions();
        }

    }//

}
