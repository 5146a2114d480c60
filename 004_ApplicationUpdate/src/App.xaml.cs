/*
 * Shows the update window modally when started with at least three arguments, the third an integer
 * process ID, then exits.
 */
using System.Windows;
using log4net.Config;

namespace ApplicationUpdate {
	public partial class App : Application {
		private void Application_Startup(object sender, StartupEventArgs e) {

			int processID;
			if(e.Args.Length >= 3 && int.TryParse(e.Args[2], out processID)) {
				var w = new Update(e.Args[0], e.Args[1], processID);
				w.ShowDialog();
			}
			
			Shutdown(0);
		}
	}
}
