using System;
using System.Windows.Forms;

namespace CalneVex;

static class Program {
	/// <summary>
	///  The main entry point for the application.
	/// </summary>
	[STAThread]
	private static void Main() {
#if NETCOREAPP
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
		// Blocks until the settings window closes; the server dialog is opened from there.
		Application.Run(new ServiceConf());
	}
}
