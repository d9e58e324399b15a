namespace SiteVerify
{
    partial class FormVerify
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormVerify));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileSaveCSV = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAction = new System.Windows.Forms.ToolStripMenuItem();
            this.menuActReset = new System.Windows.Forms.ToolStripMenuItem();
            this.menuActRun = new System.Windows.Forms.ToolStripMenuItem();
            this.menuActStop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuActTest = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptLinks = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptShowExcluded = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptClear = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptShowInc = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptPreserve = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptFold = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptRelax = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptLimitToURL = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptClearHist = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads5 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads10 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptThreads20 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptLimit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptFirefox = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelpGuide = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.stripLeft = new System.Windows.Forms.ToolStripStatusLabel();
            this.stripRight = new System.Windows.Forms.ToolStripStatusLabel();
            this.butnStop = new System.Windows.Forms.ToolStripSplitButton();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.tvwLink = new System.Windows.Forms.TreeView();
            this.imglstTree = new System.Windows.Forms.ImageList(this.components);
            this.tabRight = new System.Windows.Forms.TabControl();
            this.tbpgDetails = new System.Windows.Forms.TabPage();
            this.splitRight = new System.Windows.Forms.SplitContainer();
            this.rtbxDetails = new System.Windows.Forms.RichTextBox();
            this.tbxHtml = new System.Windows.Forms.TextBox();
            this.tbpgConfig = new System.Windows.Forms.TabPage();
            this.butnExcl = new System.Windows.Forms.Button();
            this.cbxUrl = new System.Windows.Forms.ComboBox();
            this.lvwItems = new System.Windows.Forms.ListView();
            this.colhdrStatus = new System.Windows.Forms.ColumnHeader();
            this.colhdrUrl = new System.Windows.Forms.ColumnHeader();
            this.ckbxSite = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuOptTimeout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).BeginInit();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            this.tabRight.SuspendLayout();
            this.tbpgDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitRight)).BeginInit();
            this.splitRight.Panel1.SuspendLayout();
            this.splitRight.Panel2.SuspendLayout();
            this.splitRight.SuspendLayout();
            this.tbpgConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuAction,
            this.menuOptions,
            this.menuHelp});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(577, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFileSaveCSV,
            this.menuFileExit});
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new System.Drawing.Size(37, 20);
            this.menuFile.Text = "File";
            // 
            // menuFileSaveCSV
            // 
            this.menuFileSaveCSV.Name = "menuFileSaveCSV";
            this.menuFileSaveCSV.Size = new System.Drawing.Size(145, 22);
            this.menuFileSaveCSV.Text = "Save as CSV...";
            this.menuFileSaveCSV.Click += new System.EventHandler(this.saveAsCSVToolStripMenuItem_Click);
            // 
            // menuFileExit
            // 
            this.menuFileExit.Name = "menuFileExit";
            this.menuFileExit.Size = new System.Drawing.Size(145, 22);
            this.menuFileExit.Text = "Exit";
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuAction
            // 
            this.menuAction.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuActReset,
            this.menuActRun,
            this.menuActStop,
            this.menuActTest});
            this.menuAction.Name = "menuAction";
            this.menuAction.Size = new System.Drawing.Size(59, 20);
            this.menuAction.Text = "Actions";
            // 
            // menuActReset
            // 
            this.menuActReset.Name = "menuActReset";
            this.menuActReset.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.menuActReset.Size = new System.Drawing.Size(121, 22);
            this.menuActReset.Text = "Reset";
            this.menuActReset.Click += new System.EventHandler(this.menuActReset_Click);
            // 
            // menuActRun
            // 
            this.menuActRun.Name = "menuActRun";
            this.menuActRun.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.menuActRun.Size = new System.Drawing.Size(121, 22);
            this.menuActRun.Text = "Run";
            this.menuActRun.Click += new System.EventHandler(this.menuActRun_Click);
            // 
            // menuActStop
            // 
            this.menuActStop.Name = "menuActStop";
            this.menuActStop.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.menuActStop.Size = new System.Drawing.Size(121, 22);
            this.menuActStop.Text = "Stop";
            this.menuActStop.Click += new System.EventHandler(this.menuActStop_Click);
            // 
            // menuActTest
            // 
            this.menuActTest.Name = "menuActTest";
            this.menuActTest.Size = new System.Drawing.Size(121, 22);
            this.menuActTest.Text = "Test";
            this.menuActTest.Visible = false;
            this.menuActTest.Click += new System.EventHandler(this.menuActTest_Click);
            // 
            // menuOptions
            // 
            this.menuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuOptLinks,
            this.menuOptShowExcluded,
            this.menuOptClear,
            this.menuOptShowInc,
            this.menuOptPreserve,
            this.menuOptFold,
            this.menuOptRelax,
            this.menuOptLimitToURL,
            this.menuOptClearHist,
            this.menuOptThreads,
            this.menuOptLimit,
            this.menuOptTimeout,
            this.menuOptFirefox});
            this.menuOptions.Name = "menuOptions";
            this.menuOptions.Size = new System.Drawing.Size(61, 20);
            this.menuOptions.Text = "Options";
            // 
            // menuOptLinks
            // 
            this.menuOptLinks.Checked = true;
            this.menuOptLinks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuOptLinks.Name = "menuOptLinks";
            this.menuOptLinks.Size = new System.Drawing.Size(239, 22);
            this.menuOptLinks.Text = "Display Links Forward";
            this.menuOptLinks.Click += new System.EventHandler(this.menuOptLinks_Click);
            // 
            // menuOptShowExcluded
            // 
            this.menuOptShowExcluded.Name = "menuOptShowExcluded";
            this.menuOptShowExcluded.Size = new System.Drawing.Size(239, 22);
            this.menuOptShowExcluded.Text = "Display Excluded Entries";
            this.menuOptShowExcluded.Click += new System.EventHandler(this.menuOptShowExcluded_Click);
            // 
            // menuOptClear
            // 
            this.menuOptClear.Name = "menuOptClear";
            this.menuOptClear.Size = new System.Drawing.Size(239, 22);
            this.menuOptClear.Text = "Clear Incomplete Results";
            this.menuOptClear.Click += new System.EventHandler(this.menuOptClear_Click);
            // 
            // menuOptShowInc
            // 
            this.menuOptShowInc.Name = "menuOptShowInc";
            this.menuOptShowInc.Size = new System.Drawing.Size(239, 22);
            this.menuOptShowInc.Text = "Show Incomplete Items";
            this.menuOptShowInc.Click += new System.EventHandler(this.menuOptShowInc_Click);
            // 
            // menuOptPreserve
            // 
            this.menuOptPreserve.Name = "menuOptPreserve";
            this.menuOptPreserve.Size = new System.Drawing.Size(239, 22);
            this.menuOptPreserve.Text = "Preserve Parsed Text";
            this.menuOptPreserve.Click += new System.EventHandler(this.menuOptPreserve_Click);
            // 
            // menuOptFold
            // 
            this.menuOptFold.Name = "menuOptFold";
            this.menuOptFold.Size = new System.Drawing.Size(239, 22);
            this.menuOptFold.Text = "Fold (Ignore) Address Case";
            this.menuOptFold.Click += new System.EventHandler(this.menuOptFold_Click);
            // 
            // menuOptRelax
            // 
            this.menuOptRelax.Name = "menuOptRelax";
            this.menuOptRelax.Size = new System.Drawing.Size(239, 22);
            this.menuOptRelax.Text = "Use 'relaxed' parsing";
            this.menuOptRelax.Click += new System.EventHandler(this.menuOptRelax_Click);
            // 
            // menuOptLimitToURL
            // 
            this.menuOptLimitToURL.Name = "menuOptLimitToURL";
            this.menuOptLimitToURL.Size = new System.Drawing.Size(239, 22);
            this.menuOptLimitToURL.Text = "Limit parsing to URL and below";
            this.menuOptLimitToURL.ToolTipText = "If unchecked, parsing occurs within given domain";
            this.menuOptLimitToURL.Click += new System.EventHandler(this.menuOptLimitToURL_Click);
            // 
            // menuOptClearHist
            // 
            this.menuOptClearHist.Name = "menuOptClearHist";
            this.menuOptClearHist.Size = new System.Drawing.Size(239, 22);
            this.menuOptClearHist.Text = "Clear History";
            this.menuOptClearHist.Click += new System.EventHandler(this.menuOptClearHist_Click);
            // 
            // menuOptThreads
            // 
            this.menuOptThreads.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuOptThreads1,
            this.menuOptThreads2,
            this.menuOptThreads5,
            this.menuOptThreads10,
            this.menuOptThreads20});
            this.menuOptThreads.Name = "menuOptThreads";
            this.menuOptThreads.Size = new System.Drawing.Size(239, 22);
            this.menuOptThreads.Text = "Threads";
            // 
            // menuOptThreads1
            // 
            this.menuOptThreads1.Name = "menuOptThreads1";
            this.menuOptThreads1.Size = new System.Drawing.Size(152, 22);
            this.menuOptThreads1.Tag = "1";
            this.menuOptThreads1.Text = "1";
            this.menuOptThreads1.Click += new System.EventHandler(this.menuOptThreads1_Click);
            // 
            // menuOptThreads2
            // 
            this.menuOptThreads2.Name = "menuOptThreads2";
            this.menuOptThreads2.Size = new System.Drawing.Size(152, 22);
            this.menuOptThreads2.Tag = "2";
            this.menuOptThreads2.Text = "2";
            this.menuOptThreads2.Click += new System.EventHandler(this.menuOptThreads1_Click);
            // 
            // menuOptThreads5
            // 
            this.menuOptThreads5.Name = "menuOptThreads5";
            this.menuOptThreads5.Size = new System.Drawing.Size(152, 22);
            this.menuOptThreads5.Tag = "5";
            this.menuOptThreads5.Text = "5";
            this.menuOptThreads5.Click += new System.EventHandler(this.menuOptThreads1_Click);
            // 
            // menuOptThreads10
            // 
            this.menuOptThreads10.Name = "menuOptThreads10";
            this.menuOptThreads10.Size = new System.Drawing.Size(152, 22);
            this.menuOptThreads10.Tag = "10";
            this.menuOptThreads10.Text = "10";
            this.menuOptThreads10.Click += new System.EventHandler(this.menuOptThreads1_Click);
            // 
            // menuOptThreads20
            // 
            this.menuOptThreads20.Name = "menuOptThreads20";
            this.menuOptThreads20.Size = new System.Drawing.Size(152, 22);
            this.menuOptThreads20.Tag = "20";
            this.menuOptThreads20.Text = "20";
            this.menuOptThreads20.Click += new System.EventHandler(this.menuOptThreads1_Click);
            // 
            // menuOptLimit
            // 
            this.menuOptLimit.Name = "menuOptLimit";
            this.menuOptLimit.Size = new System.Drawing.Size(239, 22);
            this.menuOptLimit.Text = "Target Limit";
            // 
            // menuOptFirefox
            // 
            this.menuOptFirefox.Name = "menuOptFirefox";
            this.menuOptFirefox.Size = new System.Drawing.Size(239, 22);
            this.menuOptFirefox.Text = "Use Firefox/Mozilla";
            this.menuOptFirefox.Click += new System.EventHandler(this.menuOptFirefox_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpGuide,
            this.menuHelpAbout});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(44, 20);
            this.menuHelp.Text = "Help";
            // 
            // menuHelpGuide
            // 
            this.menuHelpGuide.Name = "menuHelpGuide";
            this.menuHelpGuide.Size = new System.Drawing.Size(168, 22);
            this.menuHelpGuide.Text = "User's Guide";
            this.menuHelpGuide.Click += new System.EventHandler(this.menuHelpGuide_Click);
            // 
            // menuHelpAbout
            // 
            this.menuHelpAbout.Name = "menuHelpAbout";
            this.menuHelpAbout.Size = new System.Drawing.Size(168, 22);
            this.menuHelpAbout.Text = "About SiteVerify...";
            this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stripLeft,
            this.stripRight,
            this.butnStop});
            this.statusStrip1.Location = new System.Drawing.Point(0, 374);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(577, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // stripLeft
            // 
            this.stripLeft.AutoSize = false;
            this.stripLeft.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stripLeft.Name = "stripLeft";
            this.stripLeft.Size = new System.Drawing.Size(150, 17);
            this.stripLeft.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // stripRight
            // 
            this.stripRight.AutoSize = false;
            this.stripRight.Name = "stripRight";
            this.stripRight.Size = new System.Drawing.Size(360, 17);
            this.stripRight.Spring = true;
            this.stripRight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // butnStop
            // 
            this.butnStop.BackColor = System.Drawing.Color.DarkBlue;
            this.butnStop.DropDownButtonWidth = 0;
            this.butnStop.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.butnStop.Image = ((System.Drawing.Image)(resources.GetObject("butnStop.Image")));
            this.butnStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butnStop.Name = "butnStop";
            this.butnStop.Size = new System.Drawing.Size(52, 20);
            this.butnStop.Text = "Stop";
            this.butnStop.ButtonClick += new System.EventHandler(this.butnStop_ButtonClick);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.splitMain);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 24);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(577, 350);
            this.pnlMain.TabIndex = 2;
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.Location = new System.Drawing.Point(0, 0);
            this.splitMain.Name = "splitMain";
            // 
            // splitMain.Panel1
            // 
            this.splitMain.Panel1.Controls.Add(this.tvwLink);
            // 
            // splitMain.Panel2
            // 
            this.splitMain.Panel2.Controls.Add(this.tabRight);
            this.splitMain.Size = new System.Drawing.Size(577, 350);
            this.splitMain.SplitterDistance = 171;
            this.splitMain.TabIndex = 0;
            // 
            // tvwLink
            // 
            this.tvwLink.BackColor = System.Drawing.Color.AliceBlue;
            this.tvwLink.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwLink.HideSelection = false;
            this.tvwLink.ImageIndex = 0;
            this.tvwLink.ImageList = this.imglstTree;
            this.tvwLink.Location = new System.Drawing.Point(0, 0);
            this.tvwLink.Name = "tvwLink";
            this.tvwLink.SelectedImageIndex = 0;
            this.tvwLink.Size = new System.Drawing.Size(171, 350);
            this.tvwLink.TabIndex = 0;
            this.tvwLink.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwLink_AfterSelect);
            // 
            // imglstTree
            // 
            this.imglstTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstTree.ImageStream")));
            this.imglstTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstTree.Images.SetKeyName(0, "note08.ico");
            this.imglstTree.Images.SetKeyName(1, "video.ico");
            this.imglstTree.Images.SetKeyName(2, "msgbox03.ico");
            this.imglstTree.Images.SetKeyName(3, "msgbox02.ico");
            this.imglstTree.Images.SetKeyName(4, "w95mbx01.ico");
            this.imglstTree.Images.SetKeyName(5, "graycirc.ico");
            this.imglstTree.Images.SetKeyName(6, "graph07.ico");
            // 
            // tabRight
            // 
            this.tabRight.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabRight.Controls.Add(this.tbpgDetails);
            this.tabRight.Controls.Add(this.tbpgConfig);
            this.tabRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabRight.Location = new System.Drawing.Point(0, 0);
            this.tabRight.Name = "tabRight";
            this.tabRight.SelectedIndex = 0;
            this.tabRight.Size = new System.Drawing.Size(402, 350);
            this.tabRight.TabIndex = 0;
            // 
            // tbpgDetails
            // 
            this.tbpgDetails.Controls.Add(this.splitRight);
            this.tbpgDetails.Location = new System.Drawing.Point(4, 4);
            this.tbpgDetails.Name = "tbpgDetails";
            this.tbpgDetails.Padding = new System.Windows.Forms.Padding(3);
            this.tbpgDetails.Size = new System.Drawing.Size(394, 324);
            this.tbpgDetails.TabIndex = 0;
            this.tbpgDetails.Text = "Details";
            this.tbpgDetails.UseVisualStyleBackColor = true;
            // 
            // splitRight
            // 
            this.splitRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitRight.Location = new System.Drawing.Point(3, 3);
            this.splitRight.Name = "splitRight";
            this.splitRight.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitRight.Panel1
            // 
            this.splitRight.Panel1.Controls.Add(this.rtbxDetails);
            // 
            // splitRight.Panel2
            // 
            this.splitRight.Panel2.Controls.Add(this.tbxHtml);
            this.splitRight.Size = new System.Drawing.Size(388, 318);
            this.splitRight.SplitterDistance = 158;
            this.splitRight.TabIndex = 1;
            // 
            // rtbxDetails
            // 
            this.rtbxDetails.BackColor = System.Drawing.Color.LightCyan;
            this.rtbxDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbxDetails.Location = new System.Drawing.Point(0, 0);
            this.rtbxDetails.Name = "rtbxDetails";
            this.rtbxDetails.ReadOnly = true;
            this.rtbxDetails.Size = new System.Drawing.Size(388, 158);
            this.rtbxDetails.TabIndex = 0;
            this.rtbxDetails.Text = "";
            this.rtbxDetails.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtbxDetails_LinkClicked);
            // 
            // tbxHtml
            // 
            this.tbxHtml.BackColor = System.Drawing.Color.LavenderBlush;
            this.tbxHtml.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbxHtml.Location = new System.Drawing.Point(0, 0);
            this.tbxHtml.Multiline = true;
            this.tbxHtml.Name = "tbxHtml";
            this.tbxHtml.ReadOnly = true;
            this.tbxHtml.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxHtml.Size = new System.Drawing.Size(388, 156);
            this.tbxHtml.TabIndex = 0;
            // 
            // tbpgConfig
            // 
            this.tbpgConfig.Controls.Add(this.butnExcl);
            this.tbpgConfig.Controls.Add(this.cbxUrl);
            this.tbpgConfig.Controls.Add(this.lvwItems);
            this.tbpgConfig.Controls.Add(this.ckbxSite);
            this.tbpgConfig.Controls.Add(this.label2);
            this.tbpgConfig.Controls.Add(this.label1);
            this.tbpgConfig.Location = new System.Drawing.Point(4, 4);
            this.tbpgConfig.Name = "tbpgConfig";
            this.tbpgConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tbpgConfig.Size = new System.Drawing.Size(394, 324);
            this.tbpgConfig.TabIndex = 1;
            this.tbpgConfig.Text = "Configure";
            this.tbpgConfig.UseVisualStyleBackColor = true;
            // 
            // butnExcl
            // 
            this.butnExcl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butnExcl.Location = new System.Drawing.Point(290, 7);
            this.butnExcl.Name = "butnExcl";
            this.butnExcl.Size = new System.Drawing.Size(75, 23);
            this.butnExcl.TabIndex = 7;
            this.butnExcl.Text = "Exclusions...";
            this.butnExcl.UseVisualStyleBackColor = true;
            this.butnExcl.Click += new System.EventHandler(this.butnExcl_Click);
            // 
            // cbxUrl
            // 
            this.cbxUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxUrl.FormattingEnabled = true;
            this.cbxUrl.Location = new System.Drawing.Point(10, 33);
            this.cbxUrl.Name = "cbxUrl";
            this.cbxUrl.Size = new System.Drawing.Size(355, 21);
            this.cbxUrl.TabIndex = 6;
            this.cbxUrl.SelectedIndexChanged += new System.EventHandler(this.cbxUrl_SelectedIndexChanged);
            this.cbxUrl.Leave += new System.EventHandler(this.cbxUrl_Leave);
            // 
            // lvwItems
            // 
            this.lvwItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwItems.BackColor = System.Drawing.Color.Cornsilk;
            this.lvwItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colhdrStatus,
            this.colhdrUrl});
            this.lvwItems.FullRowSelect = true;
            this.lvwItems.Location = new System.Drawing.Point(7, 73);
            this.lvwItems.Name = "lvwItems";
            this.lvwItems.Size = new System.Drawing.Size(358, 245);
            this.lvwItems.TabIndex = 5;
            this.lvwItems.UseCompatibleStateImageBehavior = false;
            this.lvwItems.View = System.Windows.Forms.View.Details;
            // 
            // colhdrStatus
            // 
            this.colhdrStatus.Text = "Status";
            this.colhdrStatus.Width = 100;
            // 
            // colhdrUrl
            // 
            this.colhdrUrl.Text = "Address/Uri";
            this.colhdrUrl.Width = 1000;
            // 
            // ckbxSite
            // 
            this.ckbxSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbxSite.AutoSize = true;
            this.ckbxSite.Location = new System.Drawing.Point(118, 11);
            this.ckbxSite.Name = "ckbxSite";
            this.ckbxSite.Size = new System.Drawing.Size(140, 17);
            this.ckbxSite.TabIndex = 4;
            this.ckbxSite.Text = "Treat as site (not page)";
            this.ckbxSite.UseVisualStyleBackColor = true;
            this.ckbxSite.CheckedChanged += new System.EventHandler(this.ckbxSite_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(129, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Pages and items fetched:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "URL to verify:";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // menuOptTimeout
            // 
            this.menuOptTimeout.Name = "menuOptTimeout";
            this.menuOptTimeout.Size = new System.Drawing.Size(239, 22);
            this.menuOptTimeout.Text = "HTTP Timeout (ms)";
            // 
            // FormVerify
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(577, 396);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormVerify";
            this.Text = "Verify Web Site Linkage";
            this.Activated += new System.EventHandler(this.FormVerify_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormVerify_FormClosing);
            this.Load += new System.EventHandler(this.FormVerify_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormVerify_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).EndInit();
            this.splitMain.ResumeLayout(false);
            this.tabRight.ResumeLayout(false);
            this.tbpgDetails.ResumeLayout(false);
            this.splitRight.Panel1.ResumeLayout(false);
            this.splitRight.Panel2.ResumeLayout(false);
            this.splitRight.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitRight)).EndInit();
            this.splitRight.ResumeLayout(false);
            this.tbpgConfig.ResumeLayout(false);
            this.tbpgConfig.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.TreeView tvwLink;
        private System.Windows.Forms.TabControl tabRight;
        private System.Windows.Forms.TabPage tbpgDetails;
        private System.Windows.Forms.TabPage tbpgConfig;
        private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem menuFileExit;
        private System.Windows.Forms.ToolStripMenuItem menuAction;
        private System.Windows.Forms.ToolStripMenuItem menuActRun;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem menuActTest;
        private System.Windows.Forms.RichTextBox rtbxDetails;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripStatusLabel stripLeft;
        private System.Windows.Forms.ToolStripStatusLabel stripRight;
        private System.Windows.Forms.ToolStripMenuItem menuActReset;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolStripSplitButton butnStop;
        private System.Windows.Forms.ToolStripMenuItem menuOptions;
        private System.Windows.Forms.ToolStripMenuItem menuOptLinks;
        private System.Windows.Forms.CheckBox ckbxSite;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads1;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads5;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads10;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads20;
        private System.Windows.Forms.ToolStripMenuItem menuOptThreads2;
        private System.Windows.Forms.ToolStripMenuItem menuFileSaveCSV;
        private System.Windows.Forms.ListView lvwItems;
        private System.Windows.Forms.ColumnHeader colhdrStatus;
        private System.Windows.Forms.ColumnHeader colhdrUrl;
        private System.Windows.Forms.ToolStripMenuItem menuOptClear;
        private System.Windows.Forms.ToolStripMenuItem menuOptLimit;
        private System.Windows.Forms.ToolStripMenuItem menuActStop;
        private System.Windows.Forms.ComboBox cbxUrl;
        private System.Windows.Forms.ToolStripMenuItem menuHelp;
        private System.Windows.Forms.ToolStripMenuItem menuHelpAbout;
        private System.Windows.Forms.Button butnExcl;
        private System.Windows.Forms.ImageList imglstTree;
        private System.Windows.Forms.ToolStripMenuItem menuOptShowInc;
        private System.Windows.Forms.ToolStripMenuItem menuOptPreserve;
        private System.Windows.Forms.SplitContainer splitRight;
        private System.Windows.Forms.TextBox tbxHtml;
        private System.Windows.Forms.ToolStripMenuItem menuOptClearHist;
        private System.Windows.Forms.ToolStripMenuItem menuOptFold;
        private System.Windows.Forms.ToolStripMenuItem menuOptFirefox;
        private System.Windows.Forms.ToolStripMenuItem menuOptRelax;
        private System.Windows.Forms.ToolStripMenuItem menuOptLimitToURL;
        private System.Windows.Forms.ToolStripMenuItem menuOptShowExcluded;
        private System.Windows.Forms.ToolStripMenuItem menuHelpGuide;
        private System.Windows.Forms.ToolStripMenuItem menuOptTimeout;
    }
}
