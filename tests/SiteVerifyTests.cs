/*
 * End-to-end tests that start SiteVerify in-process through its non-public Main and drive its
 * menus, buttons and dialogs by reflection against LocalSite pages, checking the status text,
 * tree, list and saved files. RunApp does the work: each test hands it a list of steps, and a
 * WinForms timer posts them one at a time. Helpers such as Eula, Click, Dialog, Run and Message
 * wait for a form or a condition by returning false. The constructor points settings and registry
 * at a per-test temporary folder, so state carries across RunApp calls within one test but not
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HtmlHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiteVerify.Tests
{
	/// <summary>
	/// SiteVerify: the program started through its Main, its forms driven as a person would,
	/// against a local site. Settings go to a temporary XDG_CONFIG_HOME, the registry to a
	/// temporary MONO_REGISTRY_PATH, and a stand-in xdg-open on PATH records what is opened.
	/// </summary>
	public class SiteVerifyTests : IDisposable
	{
		/// <summary>
		/// Per-test folder holding bin, config, registry and opened.txt; a new GUID per instance
		/// keeps tests apart, and Dispose deletes it.
		/// </summary>
		private readonly string sTemp = Path.Combine(Path.GetTempPath(), "sv-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The shell script appends its arguments here, one line per call; the help test reads this
		/// file to see what the program asked to open.
		/// </summary>
		private readonly string sOpened;
		private readonly LocalSite site = new LocalSite();
		/// <summary>
		/// Main form of the running program; RunApp reads it again before every step, and
		/// F&lt;T&gt;(string) and the step helpers use it.
		/// </summary>
		private FormVerify fv;

		public SiteVerifyTests()
		{
			Directory.CreateDirectory(Path.Combine(sTemp, "bin"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(sTemp, "config"));
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(sTemp, "registry"));
			sOpened = Path.Combine(sTemp, "opened.txt");
			string sBrowser = Path.Combine(sTemp, "bin", "xdg-open");
			// A shell script that appends all its command-line arguments as one line to sOpened,
			// named xdg-open so a request to open a link reaches it.
			File.WriteAllText(sBrowser, "#!/bin/sh\necho \"$@\" >> \"" + sOpened + "\"\n");
			// File.WriteAllText sets no execute bit, so without chmod the shell could not run the
			// script.
			Process.Start("chmod", "+x " + sBrowser).WaitForExit();
			// Prepended so this bin folder is searched before the system directories.
			Environment.SetEnvironmentVariable("PATH", Path.Combine(sTemp, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
			// The index links to page2, to a page that does not exist, to an image and to
			// sub/page3; page2 links to page3 and page3 links back to page2. This gives the counts
			// the tests assert: 5 items, 3 parsed pages and one 404.
			site.Pages["/site/"] = "<html><head><title>Index</title></head><body><p>Welcome home</p>" +
				"<a href=\"page2.html\">two</a> <a href=\"missing.html\">gone</a> <img src=\"image.png\"> <a href=\"sub/page3.html\">three</a></body></html>";
			site.Pages["/site/page2.html"] = "<html><body><p>Page two</p><a href=\"sub/page3.html\">three</a></body></html>";
			site.Pages["/site/sub/page3.html"] = "<html><body><a href=\"../page2.html\">back</a></body></html>";
			site.Pages["/site/image.png"] = "PNG";
		}

		/// <summary>
		/// Stops the local site, then removes the folder and everything written into it.
		/// </summary>
		public void Dispose()
		{
			site.Dispose();
			Directory.Delete(sTemp, true);
		}

		/// <summary>
		/// Reads a non-public instance field declared on the runtime type of o. GetField returns
		/// null for an unknown name, so a misspelt field ends in a NullReferenceException.
		/// </summary>
		private static T F<T>(object o, string sField)
		{
			return (T)o.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private T F<T>(string sField)
		{
			return F<T>(fv, sField);
		}

		/// <summary>
		/// Returns the first open form of that type, or null if there is none; steps poll it to
		/// wait for a form.
		/// </summary>
		private static TForm Open<TForm>() where TForm : Form
		{
			return Application.OpenForms.OfType<TForm>().FirstOrDefault();
		}

		/// <summary>
		/// Starts SiteVerify through its Main on a UI thread and runs the steps one by one from a
		/// timer on that thread; a step that returns false is tried again at the next tick. The
		/// steps must end with the program closed.
		/// </summary>
		private void RunApp(params Func<bool>[] asteps)
		{
			// The first failure wins. It is set on the UI thread and read by the test thread after
			// Join.
			Exception exFail = null;
			Thread thrd = new Thread(() =>
			{
				int iStep = 0;
				bool bBusy = false;
				// Restarted when a step succeeds, so the 30 s limit applies to each step
				// separately, retries included.
				Stopwatch swStep = Stopwatch.StartNew();
				// steps run from posted messages, so that a step that opens a modal dialog
				// does not hold up the timer
				Control ctlPost = new Control();
				// Creating the handle lets BeginInvoke post to this thread's queue before any form
				// exists.
				ctlPost.CreateControl();
				Action runStep = () =>
				{
					try
					{
						// Read again on every step because the main form only exists once Main has
						// passed the licence.
						fv = global::SiteVerify.SiteVerify.Instance.MainForm;
						if (exFail == null && asteps[iStep]())
						{
							iStep++;
							swStep.Restart();
						}
					}
					catch (Exception ex)
					{
						exFail = exFail ?? ex;
					}
					// Also reset after a false result or an exception, so the same step is posted
					// again at the next tick.
					bBusy = false;
				};
				System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
				tmr.Interval = 50;
				tmr.Tick += (s, e) =>
				{
					// Example: a step that still returns false after 30 000 ms fails with "step 3
					// did not complete", and unwinding begins.
					if (exFail == null && swStep.ElapsedMilliseconds > 30000)
						exFail = new TimeoutException("step " + iStep + " did not complete");
					if (exFail != null)
					{
						// unwind: close the top form, one a tick, so each modal loop ends in turn
						Form frmTop = Application.OpenForms.Cast<Form>().LastOrDefault();
						// LastOrDefault is the form opened most recently, so dialogs close before
						// the main window; closing the main window ends Main.
						if (frmTop != null)
							frmTop.Close();
					}
					else if (!bBusy && iStep < asteps.Length)
					{
						// Prevents a second runStep from being posted while the previous one is
						// still queued or running.
						bBusy = true;
						ctlPost.BeginInvoke(runStep);
					}
				};
				tmr.Start();
				// Main is non-public and static, hence the reflection. It returns when the
				// program's message loop ends, which is after the last step closes the main
				// window.
				typeof(global::SiteVerify.SiteVerify).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { new string[0] });
				tmr.Dispose();
				ctlPost.Dispose();
				// Main returned while steps remained, for instance because the licence was
				// refused.
				if (exFail == null && iStep < asteps.Length)
					exFail = new Exception("the program ended at step " + iStep);
			});
			// Windows Forms needs a single-threaded apartment for its controls and dialogs.
			thrd.SetApartmentState(ApartmentState.STA);
			thrd.Start();
			// A two-minute ceiling on the whole run, so a hung message loop fails the test instead
			// of blocking it.
			Assert.True(thrd.Join(120000), "the program did not end");
			// Rethrown on the test thread with the UI-thread exception as inner exception, since
			// only this thread's exceptions fail the test.
			if (exFail != null)
				throw new Exception("SiteVerify run failed", exFail);
		}

		private Func<bool> Eula(bool bAccept)
		{
			return () =>
			{
				// Returns false until the licence form is open, so the step waits for it.
				FormEula fe = Open<FormEula>();
				if (fe == null)
					return false;
				// Cancelling ends the program, which is why a run that refuses has this as its
				// only step.
				F<Button>(fe, bAccept ? "butnAccept" : "butnCancel").PerformClick();
				return true;
			};
		}

		/// <summary>
		/// Wraps an action as a step that completes on its first try; any exception it throws fails
		/// the run.
		/// </summary>
		private Func<bool> Do(Action act)
		{
			return () => { act(); return true; };
		}

		private Func<bool> Close()
		{
			// Every run must end with this; RunApp's call to Main returns only afterwards.
			return Do(() => fv.Close());
		}

		/// <summary>
		/// Clicks a menu item or button of the main window; the click is posted, so that the
		/// next step runs inside a modal dialog the click opens.
		/// </summary>
		private Func<bool> Click(string sItem)
		{
			return Do(() =>
			{
				object o = F<object>(sItem);
				// The click is posted so this step returns at once; a click that opens a modal
				// dialog would otherwise block runStep until the dialog closed. The field must be
				// a ToolStripItem or a Button, or the cast throws.
				fv.BeginInvoke(o is ToolStripItem ? (Action)((ToolStripItem)o).PerformClick : ((Button)o).PerformClick);
			});
		}

		private Func<bool> Dialog<TForm>(Action<TForm> act) where TForm : Form
		{
			return () =>
			{
				TForm frm = Open<TForm>();
				// A form can be in OpenForms before it is shown; waiting for Visible makes act run
				// inside its modal loop.
				if (frm == null || !frm.Visible)
					return false;
				act(frm);
				return true;
			};
		}

		private Func<bool> Message(string sTitle)
		{
			return () =>
			{
				// Matched by title only; closing the form ends the dialog the program is waiting
				// on.
				Form frm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == sTitle);
				if (frm == null)
					return false;
				frm.Close();
				return true;
			};
		}

		private string Status
		{
			// Right-hand status label, holding the run summary such as "Success: 2 items
			// registered, ...".
			get { return F<ToolStripStatusLabel>("stripRight").Text; }
		}

		/// <summary>
		/// Types the address and runs Actions > Run until the run ends.
		/// </summary>
		private Func<bool>[] Run(string sUrl)
		{
			// The third step polls until the summary starts with Success or Errors. "Incomplete
			// Results" never matches, so a stopped run is handled with Message and Expect instead.
			return new Func<bool>[] {
				Do(() => F<ComboBox>("cbxUrl").Text = sUrl),
				Click("menuActRun"),
				() => Status != null && (Status.StartsWith("Success") || Status.StartsWith("Errors")) };
		}

		private string[] Tree()
		{
			// Example: a top node whose text is Root+"site/page2.html" and which has one child
			// gives "/site/page2.html(1)". Root ends with a slash, so the result keeps a leading
			// slash.
			return F<TreeView>("tvwLink").Nodes.Cast<TreeNode>().Select(tn => tn.Text.Replace(site.Root, "/") + "(" + tn.Nodes.Count + ")").ToArray();
		}

		private Func<bool>[] Steps(params object[] aSteps)
		{
			// Flattens the arrays from Run together with single steps, in order; any other object
			// throws InvalidCastException.
			return aSteps.SelectMany(o => o as Func<bool>[] ?? new[] { (Func<bool>)o }).ToArray();
		}

		[Fact]
		public void StartAsksForTheLicenceAndKeepsTheSettings()
		{
			// First start: refusing the licence ends the program.
			RunApp(Eula(false));
			// Second start shows the licence again because it was not accepted; the toggled
			// options and the run go into the settings under XDG_CONFIG_HOME.
			RunApp(Steps(Eula(true), Do(() => Assert.True(fv.Visible)),
				Click("menuOptThreads2"), Click("menuOptPreserve"), Click("menuOptFold"), Run(site.Root + "site"), Close()));
			RunApp(Do(() =>
			{
				// Third start: no licence prompt, and the toggled options return. Threads5 being
				// unchecked shows the thread choices exclude one another, and Fold was on until
				// the click turned it off. The address typed without its trailing slash is stored
				// in the history with the slash.
				Assert.Null(Open<FormEula>());
				Assert.True(F<ToolStripMenuItem>("menuOptThreads2").Checked);
				Assert.False(F<ToolStripMenuItem>("menuOptThreads5").Checked);
				Assert.True(F<ToolStripMenuItem>("menuOptPreserve").Checked);
				Assert.False(F<ToolStripMenuItem>("menuOptFold").Checked);
				Assert.Equal(site.Root + "site/", F<ComboBox>("cbxUrl").Items[0]);
			}), Close());
		}

		[Fact]
		public void RunCrawlsTheSiteAndShowsTheResults()
		{
			RunApp(Steps(Eula(true), Click("menuOptPreserve"), Run(site.Root + "site"), Do(() =>
			{
				Assert.Equal(site.Root + "site/", F<ComboBox>("cbxUrl").Text);
				// The five items are the index, page2, missing, image and page3. Four answered,
				// missing.html gave 404, and three HTML pages were parsed because the image is not
				// parsed.
				Assert.Equal("Errors: 5 items registered, 4 verified, 0 excluded, 3 pages parsed", Status);
				Assert.Equal(5, F<ListView>("lvwItems").Items.Count);
				Assert.Contains(F<ListView>("lvwItems").Items.Cast<ListViewItem>(), lvi => lvi.Text == "404:Not Found");
				// From --> To: the index links four targets, page2 one and page3 one.
				Assert.Equal(new[] { "/site/(4)", "/site/page2.html(1)", "/site/sub/page3.html(1)" }, Tree());
				Assert.Equal("Direction: From --> To", F<ToolStripStatusLabel>("stripLeft").Text);

				TreeView tvw = F<TreeView>("tvwLink");
				// Selecting a node fills the details and HTML panes for that item.
				tvw.SelectedNode = tvw.Nodes[1];
				string sDetails = F<RichTextBox>("rtbxDetails").Text;
				Assert.Contains("URL: " + site.Root + "site/page2.html", sDetails);
				Assert.Contains("Type: Web Page", sDetails);
				Assert.Contains("HTTP result: 200:OK", sDetails);
				Assert.Contains("Content type: text/html; charset=utf-8", sDetails);
				Assert.Contains("Status information: Content Type, Content Length, Content Location, Character Set", sDetails);
				Assert.Contains("Page two", F<TextBox>("tbxHtml").Text);
			}), Click("menuOptLinks"), Do(() =>
			{
				Assert.Equal("Direction: To --> From", F<ToolStripStatusLabel>("stripLeft").Text);
				// To --> From lists each target with the pages that link to it: nothing links to
				// the index, while page2 and page3 each have two sources.
				Assert.Equal(new[] { "/site/(0)", "/site/image.png(1)", "/site/missing.html(1)", "/site/page2.html(2)", "/site/sub/page3.html(2)" }, Tree());
				foreach (string sBad in new[] { site.Root + "site/?page=1", "no url at all" })
				{
					// For an address with a query string, and for text that is not a URL, Run
					// stays disabled after ckbxSite is toggled off and on.
					F<ComboBox>("cbxUrl").Text = sBad;
					F<CheckBox>("ckbxSite").Checked = false;
					F<CheckBox>("ckbxSite").Checked = true;
					Assert.False(F<ToolStripMenuItem>("menuActRun").Enabled, sBad);
				}
			}), Close()));
		}

		/// <summary>
		/// Setting Text raises TextChanged as typing would; the enabled state of Add, Update and OK
		/// is checked right after.
		/// </summary>
		private static void Type(TextBox tbx, string sText)
		{
			tbx.Text = sText;
		}

		[Fact]
		public void StopEndsARunAndResetEmptiesTheViews()
		{
			// Twenty links, each response delayed 300 ms, so the run is still going when two items
			// appear.
			site.Pages["/slow/"] = "<html><body>" + string.Concat(Enumerable.Range(0, 20).Select(i => "<a href=\"p" + i + ".html\">" + i + "</a>")) + "</body></html>";
			site.DelayMS = 300;
			Func<bool> twoDone = () => F<ListView>("lvwItems").Items.Count >= 2;
			// Stopping through the split button's own action leaves the views and status empty and
			// Run enabled again.
			RunApp(Eula(true), Do(() => F<ComboBox>("cbxUrl").Text = site.Root + "slow/"), Click("menuActRun"), twoDone,
				Do(() => F<ToolStripSplitButton>("butnStop").PerformButtonClick()), Do(() =>
				{
					Assert.False(F<ToolStripMenuItem>("menuActStop").Enabled);
					Assert.True(F<ToolStripMenuItem>("menuActRun").Enabled);
					Assert.True(string.IsNullOrEmpty(Status));
					Assert.Empty(Tree());
					Assert.Empty(F<ListView>("lvwItems").Items);
				}),
				Click("menuOptClear"), Click("menuActRun"), twoDone, Click("menuActStop"), Do(() =>
				{
					// After menuOptClear and menuActStop the partial results remain, marked
					// Incomplete Results. Only completed children appear until menuOptShowInc
					// shows all 20.
					Assert.Equal("Incomplete Results", Status);
					int cShown = F<TreeView>("tvwLink").Nodes[0].Nodes.Count;
					Assert.True(cShown < 20, "completed items only");
					F<ToolStripMenuItem>("menuOptShowInc").PerformClick();
					Assert.Equal(20, F<TreeView>("tvwLink").Nodes[0].Nodes.Count);
				}),
				Click("menuActReset"), Do(() =>
				{
					// Reset empties the tree, the status and the details.
					Assert.Empty(Tree());
					Assert.True(string.IsNullOrEmpty(Status));
					Assert.Equal("", F<RichTextBox>("rtbxDetails").Text);
				}), Close());
		}

		[Fact]
		public void ExclusionsAreEditedStoredAndApplied()
		{
			// OK is disabled while any entry is invalid, as the checks below show.
			Func<FormExclude, bool> okEnabled = fe => F<Button>(fe, "butnOK").Enabled;
			RunApp(Steps(Eula(true), Do(() => F<ComboBox>("cbxUrl").Text = site.Root + "site/"), Click("butnExcl"),
				Dialog<FormExclude>(fe =>
				{
					ComboBox cbxType = F<ComboBox>(fe, "cbxType");
					TextBox tbxValue = F<TextBox>(fe, "tbxValue");
					ListView lvw = F<ListView>(fe, "lvwExclude");
					// The dialog starts from the address in the main window.
					Assert.Equal(site.Root + "site/", F<TextBox>(fe, "tbxUrl").Text);
					// A single character already enables Add.
					Type(tbxValue, "s");
					Assert.True(F<Button>(fe, "butnAdd").Enabled);
					Type(tbxValue, "sub");
					F<Button>(fe, "butnAdd").PerformClick();
					// A Normal entry is resolved against the address, so "sub" becomes
					// Root+"site/sub".
					Assert.Contains("'" + site.Root + "site/sub' generated from 'sub'", F<TextBox>(fe, "tbxMsgs").Text);
					Assert.True(okEnabled(fe));

					// Index 1 is the RegExp type, as the row texts checked later show. Entry
					// numbers in the messages count from 0, so the second row is Entry #1.
					cbxType.SelectedIndex = 1;
					Type(tbxValue, "   ");
					F<Button>(fe, "butnAdd").PerformClick();
					Assert.Contains("Entry #1 is empty.", F<TextBox>(fe, "tbxMsgs").Text);
					Assert.False(okEnabled(fe));
					// Update replaces the selected row's value; "image" is a valid pattern, so OK
					// is enabled again.
					lvw.Items[1].Selected = true;
					Assert.True(F<Button>(fe, "butnUpdate").Enabled);
					Type(tbxValue, "image");
					F<Button>(fe, "butnUpdate").PerformClick();
					Assert.True(okEnabled(fe));

					cbxType.SelectedIndex = 0;
					Type(tbxValue, "a b");
					F<Button>(fe, "butnAdd").PerformClick();
					// Normal entries must be URL encoded; the space keeps OK disabled until the
					// row is deleted.
					Assert.Contains("Entry #2 'a b' is not properly URL encoded.", F<TextBox>(fe, "tbxMsgs").Text);
					Assert.False(okEnabled(fe));
					lvw.Items[2].Selected = true;
					F<Button>(fe, "butnDelete").PerformClick();
					Assert.Equal(new[] { "Normal", "RegExp" }, lvw.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray());
					Assert.True(okEnabled(fe));

					// A relative path with a query string is accepted and resolved. It is deleted
					// again, so only "sub" and "image" remain for the run.
					Type(tbxValue, "sub/page3.html?a=1");
					F<Button>(fe, "butnAdd").PerformClick();
					Assert.Contains("Entry #2: '" + site.Root + "site/sub/page3.html?a=1' generated from 'sub/page3.html?a=1'", F<TextBox>(fe, "tbxMsgs").Text);
					Assert.True(okEnabled(fe));
					lvw.Items[2].Selected = true;
					F<Button>(fe, "butnDelete").PerformClick();
					F<Button>(fe, "butnOK").PerformClick();
				}),
				Run(site.Root + "site/"), Do(() =>
				{
					// With page3 under sub and image.png excluded: 5 registered, 2 verified (index
					// and page2), 2 excluded, and missing.html fails.
					Assert.Equal("Errors: 5 items registered, 2 verified, 2 excluded, 2 pages parsed", Status);
					// Excluded URLs are never requested from the site.
					Assert.Equal(0, site.Hits("/site/sub/page3.html") + site.Hits("/site/image.png"));
					// Excluded targets are hidden until menuOptShowExcluded, which brings back all
					// four links of the index.
					Assert.Equal(new[] { "/site/(2)", "/site/page2.html(0)" }, Tree());
				}), Click("menuOptShowExcluded"), Do(() => Assert.Equal(new[] { "/site/(4)", "/site/page2.html(1)" }, Tree())), Close()));

			// No licence step, since it was accepted in the first run; the two saved entries come
			// back.
			RunApp(Click("butnExcl"), Dialog<FormExclude>(fe =>
			{
				Assert.Equal(2, F<ListView>(fe, "lvwExclude").Items.Count);
				F<Button>(fe, "butnCancel").PerformClick();
			}), Close());
		}

		[Fact]
		public void SaveAsCsvWritesEveryLinkPair()
		{
			string sCsv = Path.Combine(sTemp, "links.csv");
			RunApp(Steps(Eula(true), Run(site.Root + "site/"), Click("menuFileSaveCSV"),
				() =>
				{
					// The save dialog is found by its title. The name box is the visible, enabled,
					// editable combo box, and Save is matched with its mnemonic ampersand removed.
					Form fd = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Save Link Database as CSV File");
					if (fd == null || !fd.Visible)
						return false;
					Control[] actl = AllControls(fd).ToArray();
					actl.OfType<ComboBox>().First(c => c.Visible && c.Enabled && c.DropDownStyle == ComboBoxStyle.DropDown).Text = sCsv;
					actl.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
					return true;
				}, () => File.Exists(sCsv), Close()));
			// Read after the program has closed and the file exists.
			string[] asLines = File.ReadAllLines(sCsv);
			Assert.Equal("Status Code,Link Source,Link Target,Content Type,Content Length,Error/Exception", asLines[0]);
			// The header plus seven rows of link pairs.
			Assert.Equal(8, asLines.Length);
			// The fourth line is the 404 link from the index; the content length may be any number
			// of digits.
			Assert.Matches("^\"NotFound\",\"" + site.Root + "site/\",\"" + site.Root + "site/missing.html\",\"\",\"\\d+\",\"404 Not Found\"$", asLines[3]);
			Assert.Contains("\"OK\",\"" + site.Root + "site/page2.html\",\"" + site.Root + "site/sub/page3.html\",\"text/html; charset=utf-8\"", string.Join("\n", asLines));
		}

		/// <summary>
		/// Single throws unless exactly one item has that text; a drop-down item that is not a
		/// ToolStripMenuItem makes the Cast throw.
		/// </summary>
		private ToolStripMenuItem SubMenu(string sMenu, string sText)
		{
			return F<ToolStripMenuItem>(sMenu).DropDownItems.Cast<ToolStripMenuItem>().Single(m => m.Text == sText);
		}

		private Func<bool> Expect(string sStatus)
		{
			return Do(() => Assert.Equal(sStatus, Status));
		}

		[Fact]
		public void OptionsTakeEffect()
		{
			// 150 links, more than the limit of 100 set below.
			site.Pages["/many/"] = "<html><body>" + string.Concat(Enumerable.Range(0, 150).Select(i => "<a href=\"m" + i + ".html\">" + i + "</a>")) + "</body></html>";
			// Two links that differ only in case; with case folded they are one target.
			site.Pages["/f/"] = "<html><body><a href=\"Page.html\">1</a><a href=\"page.html\">2</a></body></html>";
			site.Pages["/f/page.html"] = "<html><body>p</body></html>";
			site.Pages["/r/"] = "<html><body><a href=\"html5.html\">5</a></body></html>";
			site.Pages["/r/html5.html"] = "<!DOCTYPE html><html><body>five</body></html>";
			// An absolute link outside the start address; outside.html links to a page that does
			// not exist.
			site.Pages["/l/"] = "<html><body><a href=\"" + site.Root + "outside.html\">out</a></body></html>";
			site.Pages["/outside.html"] = "<html><body><a href=\"/never.html\">never</a></body></html>";
			site.Pages["/t/"] = "<html><body><a href=\"stall.html\">slow</a></body></html>";
			site.Pages["/t/stall.html"] = "<html><body>" + new string('x', 4000) + "</body></html>";
			// 417 marks a page the parser rejected.
			Func<bool> parseFailure = () => F<ListView>("lvwItems").Items.Cast<ListViewItem>().Any(lvi => lvi.Text == "417:Parse Failure");
			RunApp(Steps(Eula(true),
				// target limit: the run stops once 100 targets are registered
				Click("menuOptClear"), Do(() => SubMenu("menuOptLimit", "100").PerformClick()),
				Do(() => { site.DelayMS = 20; F<ComboBox>("cbxUrl").Text = site.Root + "many/"; }), Click("menuActRun"),
				Message("Processing Stopped"), Expect("Incomplete Results"), Do(() => site.DelayMS = 0),
				// fold case (on by default)
				Run(site.Root + "f/"), Expect("Success: 2 items registered, 2 verified, 0 excluded, 2 pages parsed"),
				Click("menuOptFold"), Run(site.Root + "f/"), Expect("Success: 3 items registered, 3 verified, 0 excluded, 3 pages parsed"),
				// relaxed parsing accepts a DOCTYPE without public identifier
				Run(site.Root + "r/"), parseFailure, Expect("Errors: 2 items registered, 1 verified, 0 excluded, 2 pages parsed"),
				Click("menuOptRelax"), Run(site.Root + "r/"), Expect("Success: 2 items registered, 2 verified, 0 excluded, 2 pages parsed"),
				// limit to URL (off by default)
				Run(site.Root + "l/"), Expect("Errors: 3 items registered, 2 verified, 0 excluded, 2 pages parsed"),
				Click("menuOptLimitToURL"), Run(site.Root + "l/"), Expect("Success: 2 items registered, 2 verified, 0 excluded, 1 pages parsed"),
				// HTTP timeout: the page that stalls for 8 s fails at 5 s
				Do(() => SubMenu("menuOptTimeout", "5 seconds").PerformClick()),
				Run(site.Root + "t/"), Expect("Errors: 2 items registered, 1 verified, 0 excluded, 1 pages parsed"),
				Do(() => Assert.True(SubMenu("menuOptTimeout", "5 seconds").Checked)),
				// clear URL history
				Click("menuOptClearHist"), Do(() => Assert.Equal(new object[] { "http://localhost/" }, F<ComboBox>("cbxUrl").Items.Cast<object>().ToArray())),
				Do(() => Assert.False(F<ToolStripMenuItem>("menuOptFirefox").Available)),
				Close()));
		}

		[Fact]
		public void HelpShowsAboutAndTheGuideAndLinksOpenInTheBrowser()
		{
			// "Use Firefox/Mozilla" is offered when the registry names Firefox's path: here the stand-in
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Mozilla\Mozilla Firefox\99.0\Main");
			// PathToExe of the version subkey points at the script in bin.
			rk.SetValue("PathToExe", Path.Combine(sTemp, "bin", "xdg-open"));
			rk.Close();
			// CreateSubKey above also created this parent; CurrentVersion names the subkey whose
			// PathToExe is read.
			rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Mozilla\Mozilla Firefox", true);
			rk.SetValue("CurrentVersion", "99.0");
			rk.Close();
			// With menuOptFirefox on, the About link is opened through that executable with
			// -new-tab, as the wait below checks.
			RunApp(Eula(true), Do(() => Assert.True(F<ToolStripMenuItem>("menuOptFirefox").Available)), Click("menuOptFirefox"),
				Click("menuHelpAbout"), Dialog<FormAbout>(fa =>
				{
					// About shows the program version and the loaded assemblies.
					Assert.Equal("SiteVerify: 1.2.57.0", F<TextBox>(fa, "tbxVers").Text);
					string[] asAsm = F<ListBox>(fa, "lbxAsm").Items.Cast<string>().ToArray();
					Assert.Contains(asAsm, s => s.StartsWith("HtmlHelper, Version="));
					Assert.Contains(asAsm, s => s.StartsWith("ZenraTra.Parsers, Version="));
					Assert.Contains("SiteVerify crawls a web site", F<RichTextBox>(fa, "rtbxAbout").Text);
					// The private LinkClicked handler is called directly with a link.
					fa.GetType().GetMethod("rtbxAbout_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(fa, new object[] { null, new LinkClickedEventArgs("http://example.test/about") });
					F<Button>(fa, "butnOK").PerformClick();
				}),
				() => File.Exists(sOpened) && File.ReadAllText(sOpened).Contains("-new-tab http://example.test/about"),
				Do(() =>
				{
					// Help > Guide hands Help/default.htm beside the program to the system (Process.Start)
					string sHelp = (string)typeof(FormVerify).GetProperty("HelpDirectory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
					// The help folder sits beside the program's executable.
					Assert.Equal(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Help"), sHelp);
					string sGuide = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "default.htm");
					// The HTML guide in the test output folder; "&gt;" is the escaped ">".
					Assert.Contains("Actions &gt; Run", File.ReadAllText(sGuide));
				}), Close());
		}

		private static IEnumerable<Control> AllControls(Control ctl)
		{
			// Depth first and pre-order: each control comes before its children, which reaches the
			// controls nested in the file dialog.
			foreach (Control c in ctl.Controls)
			{
				yield return c;
				foreach (Control cSub in AllControls(c))
					yield return cSub;
			}
		}
	}
}
