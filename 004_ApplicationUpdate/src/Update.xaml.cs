/*
 * Runs the update window in one of two modes chosen by processID. With a negative ID, DoUpdate
 * compares the local and server manifests and, if the user agrees, ExecuteUpdater starts a second
 * copy of this executable, passing the server address, the application path and its own process
 * ID. That copy, started through App with a positive ID, kills the process with that ID, downloads
 * and swaps the changed files, then restarts the application. Window_Loaded runs DoUpdate on a
 * BackgroundWorker, whose progress reports drive the status text and progress bar, and closes the
 * window when the worker finishes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net.Config;

using log4net;

namespace ApplicationUpdate {
	/// <summary>
	/// Interaction logic for Update.xaml
	/// </summary>
	public partial class Update : Window {

		/// <summary>
		/// Manifest file name, used both to build the server URL and to keep the manifest itself
		/// out of the local scan.
		/// </summary>
		public const string DESCRIPTIONFILE = "appVersion.xml";

		/// <summary>
		/// File name of the executable that holds Update; ScanFor skips files ending with it, so
		/// the local scan leaves out the updater.
		/// </summary>
		public static readonly string UPDATEREXE = Path.GetFileName(typeof(Update).Assembly.Location);

		protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private BackgroundWorker worker = new BackgroundWorker();
		private string serverAddress;
		private string appPath;
		private string appFolder;
		/// <summary>
		/// Negative in the in-app check mode; otherwise the ID of the process to kill before files
		/// are replaced.
		/// </summary>
		private int processID;

		public Update(string serverAddress, string appPath, int processID) {
			InitializeComponent();
			this.serverAddress = serverAddress;
			this.appPath = appPath;
			this.appFolder = Path.GetDirectoryName(this.appPath);
			this.processID = processID;

			// Only the relaunched updater loads log4net settings, and it reads them from the main
			// application's config file next to appPath.
			if(processID > 0) {
				var cfg = appPath + ".config";
				if(File.Exists(cfg)) XmlConfigurator.Configure(new Uri(cfg));
			}
		}

		/// <summary>
		/// In-app mode: the running entry executable is the application to update, and -1 marks
		/// that no process is to be killed.
		/// </summary>
		public Update(string serverAddress) : this(serverAddress, Assembly.GetEntryAssembly().Location, -1) {
		}

		/// <summary>
		/// An empty server address makes Window_Loaded close the window without checking anything.
		/// </summary>
		public Update() : this(string.Empty) {
		}

		private void CloseMainApp(BackgroundWorker w) {
			if(processID < 0) return;
			Process proc;
			try {
				proc = Process.GetProcessById(processID);
			} catch(ArgumentException) {
				return;
			}
			if(proc == null) return;
			w.ReportProgress(0, "Zamykam główną aplikację...");
			proc.Kill();
			// Waiting for exit releases the files the application had locked, so they can be
			// replaced afterwards.
			proc.WaitForExit();
		}

		private bool DoDownload(BackgroundWorker w, ApplicationDescription local, ApplicationDescription description) {
			w.ReportProgress(0, "Pobieram nową wersję...");
			var filesToDownload = UpdateHelper.GetFilesToDownload(local, description);
			int progress = 0;
			try {
				// Every file is first downloaded beside its target as .new, and nothing is
				// replaced until all downloads succeed, so a failed download leaves the installed
				// files as they were.
				foreach(var f in filesToDownload) {
					if(!IsInAppFolder(appFolder+"\\"+f.FilePath)) {
						Log.ErrorFormat("File path outside of application folder: {0}", f.FilePath);
						return false;
					}
					if(!UpdateHelper.DownloadFile(serverAddress, f.FilePath, f.FilePath + ".new", appFolder))
						return false;
					progress++;
					// With 3 files the bar moves to 33, 66, then 100.
					w.ReportProgress(progress*100/filesToDownload.Count);
				}

				foreach(var f in filesToDownload) {
					var src = appFolder+"\\"+f.FilePath;
					var srcNew = src + ".new";
					var srcOld = src + ".old";
					Log.DebugFormat("Replacing file {0} {1} {2}",src,srcNew,srcOld);
					// Existing files are swapped in with the previous copy kept as .old; files
					// that are new to the folder are moved into place.
					if(File.Exists(src)) {
						File.Replace(srcNew, src, srcOld, true);
					} else {
						File.Move(srcNew, src);
					}
				}
			} catch(Exception ex) {
				Log.Error(ex);
				return false;
			}
			return true;
		}

		private bool IsInAppFolder(string path) {
			// The trailing separator stops a sibling such as C:\App2 from matching C:\App, and
			// GetFullPath resolves .. segments, so a path like ..\x.dll fails the check.
			var root = Path.GetFullPath(appFolder + "\\");
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		private void StartMainApp(BackgroundWorker w) {
			if(processID < 0) return;
			if(string.IsNullOrEmpty(appPath)) return;
			Log.DebugFormat("Starting main app {0}",appPath);
			w.ReportProgress(0, "Otwieram główną aplikację...");
			try {
				Process.Start(appPath);
			} catch(Exception ex) {
				Log.Error(ex);
				MessageBox.Show("Wystąpił błąd podczas aktualizacji. \r\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void CloseSelf() {
			this.Close();
		}

		private void ExecuteUpdater() {
			var id = Process.GetCurrentProcess().Id;
			var path = GetType().Assembly.Location;
			// Arguments match what App.Application_Startup parses: quoted server address, quoted
			// application path, then this process's ID, which the new copy will kill.
			var parms = "\""+serverAddress+"\" \""+appPath+"\" "+id;
			Log.DebugFormat("Launching updater with ProcID={0} UpdaterPath={1} parms={2}",id,path,parms);
			var info = new ProcessStartInfo(path,parms) {
				ErrorDialog = true,
				UseShellExecute = true,
				WorkingDirectory = appFolder
			};
			try {
				var proc = Process.Start(info);
				if(proc == null) Log.Error("Unable to start process");
				else Log.Info("Updater launched");
			} catch(Exception ex) {
				Log.Error(ex);
				MessageBox.Show("Wystąpił błąd podczas aktualizacji. \r\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void DoUpdate(BackgroundWorker w)
		{
			w.ReportProgress(0, "Aktualizacja. Proszę czekać...");
			ApplicationDescription local;
			ApplicationDescription description;
			if(!UpdateHelper.LoadDescriptions(appFolder,serverAddress,out local,out description)) {
				MessageBox.Show("Nie mogę połączyć się z serwerem akualizacji.", "Aktualizacja", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			if(!UpdateHelper.NeedUpdate(local, description)) {
				MessageBox.Show("Posiadasz aktualną wesję programu.", "Aktualizacja", MessageBoxButton.OK, MessageBoxImage.Information);
				Log.Info("Program up to date");
				return;
			}
			Log.Info("Need update");
			// In-app mode changes no files itself; it hands off to a separate updater process that
			// closes this one before replacing files.
			if(processID < 0) {
				if(MessageBox.Show("Dostępna jest nowsza wersja programu. Czy chcesz dokonać aktualizacji?\nUwaga! Aplikacja zostanie zamknięta, a wszystkie niezapisane dane utracone.","Aktualizacja",MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.No)
					return;
				ExecuteUpdater();
				return;
			}
			Log.Debug("Do update");
			// The main application has to be gone before DoDownload replaces its files.
			CloseMainApp(w);
			if(!DoDownload(w, local, description)) {
				MessageBox.Show("Nie mogę ukończyć aktualizacji... Spróbuj ponownie.", "Aktualizacja", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			MessageBox.Show("Aktualizacja zakończona pomyślnie.","Aktualizacja",MessageBoxButton.OK,MessageBoxImage.Information);
			StartMainApp(w);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			if(string.IsNullOrEmpty(serverAddress)) {
				Close();
				return;
			}
			worker.DoWork += worker_DoWork;
			worker.ProgressChanged += worker_ProgressChanged;
			worker.WorkerReportsProgress = true;
			// Exceptions thrown in DoUpdate, including any from the local scan, arrive here as
			// Error; the window closes in every outcome.
			worker.RunWorkerCompleted += (o, ex) => {
				if(ex.Error != null) {
					Log.Error(ex.Error);
					MessageBox.Show("Wystąpił błąd podczas aktualizacji. \r\n" + ex.Error.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				CloseSelf();
			};
			Log.Debug("Starting worker");
			worker.RunWorkerAsync();
		}

		void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			// A string user state sets the status line; a report without one sets the progress bar
			// percentage.
			if(e.UserState is string) tBStatus.Text = (string)e.UserState;
			else progressBar.Value = e.ProgressPercentage;
		}

		void worker_DoWork(object sender, DoWorkEventArgs e) {
			var w = sender as BackgroundWorker;
			DoUpdate(w);
		}
	}
}
