using System;
using System.Windows.Forms;
using ZenraTra.Config;

namespace ZenraTra.Forms
{
	/// <summary>
	/// Runs a Windows Forms application around its main form.
	/// </summary>
	/// <typeparam name="TForm">type of the main form</typeparam>
	public class FormsAppInstance<TForm> where TForm : Form, new()
	{
		/// <summary>
		/// The main form while the application runs.
		/// </summary>
		public TForm MainForm { get; private set; }

		/// <summary>
		/// Prepares the application, creates the main form and runs it.
		/// </summary>
		/// <param name="sAppName">program name (names the configuration folder)</param>
		/// <param name="args">command line</param>
		/// <returns>exit code</returns>
		public int Run(string sAppName, string[] args)
		{
			// These are set before the form is constructed, so its constructor can already rely on
			// them.
			UtilitySerializer.sAppName = sAppName;
			UtilitySerializer.asmProgram = typeof(TForm).Assembly;
			// Both calls must come before any window is created. SetCompatibleTextRenderingDefault
			// throws otherwise.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			MainForm = new TForm();
			// Blocks until the main form closes.
			Application.Run(MainForm);
			return Environment.ExitCode;
		}
	}
}
