/*
 * Builds, compares and transfers file manifests for the updater. The local manifest comes from
 * scanning the application folder for a fixed set of file masks and hashing each match with SHA-1,
 * while the server manifest is deserialized from the description file at the server address.
 * GetFilesToDownload compares the two by relative path and hash, and DownloadFile fetches each
 * selected file into the application folder. SerializeDescription writes a manifest in the same
 * XML form that DownloadDescription reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using ApplicationUpdate.Properties;
using System.Linq;

using log4net;

namespace ApplicationUpdate {
	[Obfuscation(Feature = "renaming", ApplyToMembers = true)]
	public static class UpdateHelper {
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Returns null on any download or parse failure, which LoadDescriptions turns into false.
		/// </summary>
		public static ApplicationDescription DownloadDescription(string serverAddress) {
			if(serverAddress == null) throw new ArgumentNullException("address");
			var url = serverAddress + "/" + Update.DESCRIPTIONFILE;
			Log.InfoFormat("Downloading description from {0}",url);
			try {
				using(var wc = new WebClient())
				using(var stm = wc.OpenRead(url)) {
					return (ApplicationDescription)GetSerializer().Deserialize(stm);
				}
			} catch(Exception ex) {
				Log.Error(ex);
				return null;
			}
		}

		public static bool DownloadFile(string serverAddress, string fileName, string destName, string destFolder) {
			if(serverAddress == null) throw new ArgumentNullException("serverAddress");
			if(destFolder == null) throw new ArgumentNullException("destFolder");
			// Stored paths use backslashes; they become slashes in the URL and backslashes in the
			// destination, so one relative path serves both.
			var url = serverAddress + "/" + fileName.Replace("\\","/");
			var dest = destFolder + "\\" + destName.Replace("/","\\");
			var destDir = Path.GetDirectoryName(dest);
			Log.DebugFormat("Downloading file from {0} to: {1}", url, dest);
			try {
				// Checked before any directory is created, so a rejected path creates nothing on
				// disk.
				if(!IsInFolder(destFolder, dest)) {
					Log.ErrorFormat("File path outside of destination folder: {0}", destName);
					return false;
				}
				if(!Directory.Exists(destDir)) Directory.CreateDirectory(destDir);
				using(var wc = new WebClient()) wc.DownloadFile(url,dest);
				return true;
			} catch(Exception ex) {
				Log.Error(ex);
				return false;
			}
		}

		private static bool IsInFolder(string folder, string path) {
			// As in Update.IsInAppFolder, the appended separator keeps a sibling folder sharing
			// the same prefix from passing.
			var root = Path.GetFullPath(folder + "\\");
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns the SHA-1 digest as 40 uppercase hex characters, two per byte, the form compared
		/// against the Hash attribute in GetFilesToDownload.
		/// </summary>
		public static string ComputeHash(string file) {
			using(var sha1 = new SHA1Managed())
			using(Stream stm = new FileStream(file,FileMode.Open,FileAccess.Read)) {
				var hash = sha1.ComputeHash(stm);
				var sb = new StringBuilder(hash.Length*2);
				for(int i = 0; i < hash.Length; i++) {
					sb.AppendFormat("{0:X2}", hash[i]);
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Recursively adds each matching file except the updater, the manifest and vshost files.
		/// The relative path drops the folder plus one separator: folder C:\App and file
		/// C:\App\lib\a.dll give lib\a.dll, so folder must not end in a separator.
		/// </summary>
		public static void ScanFor(string path, string mask, List<FileDescription> files, bool configFile) {
			foreach(var file in Directory.GetFiles(path, mask, SearchOption.AllDirectories)) {
				if(!file.EndsWith(Update.UPDATEREXE)) 
					if(!file.EndsWith(Update.DESCRIPTIONFILE)) 
						if(!file.Contains("vshost.exe")) 
							files.Add(new FileDescription() {
								FilePath = file.Substring(path.Length+1),
								Hash = ComputeHash(file),
								IsConfigFile = configFile
							});
			}
		}

		/// <summary>
		/// Masks overlap, so a file such as license.xml matches both *.xml and *license* and is
		/// listed twice; GetFilesToDownload uses the first entry Array.Find returns.
		/// </summary>
		public static List<FileDescription> PopulateFiles(string folder) {
			var files = new List<FileDescription>();
			ScanFor(folder, "*.dll", files, false);
			ScanFor(folder, "*.exe", files, false);
			ScanFor(folder, "*.xml", files, true);
			ScanFor(folder, "*.config", files, true);
			ScanFor(folder, "*license*", files, true);
			Log.DebugFormat("Populated files in: {0}",folder);
			Log.Debug(files);
			return files;
		}

		private static XmlSerializer GetSerializer() {
			return new XmlSerializer(typeof(ApplicationDescription));
		}

		/// <summary>
		/// Creates or overwrites the manifest file inside folder.
		/// </summary>
		public static void SerializeDescription(ApplicationDescription description,string folder) {
			var serializer = GetSerializer();
			using(Stream stm = new FileStream(folder+"\\"+Update.DESCRIPTIONFILE, FileMode.Create, FileAccess.Write)) {
				serializer.Serialize(stm,description);
			}
		}

		public static ApplicationDescription PrepareLocalDescription(string folder) {
			return new ApplicationDescription() {
				Files = PopulateFiles(folder).ToArray()
			};
		}

		public static List<FileDescription> GetFilesToDownload(ApplicationDescription local,ApplicationDescription description) {
			var filesToUpdate = new List<FileDescription>();
			foreach(var desc in description.Files) {
				var alreadyExists = Array.Find(local.Files, f => f.FilePath == desc.FilePath);
				// A server file is selected when it is missing locally, or when its local copy is
				// not a config file and its hash differs; && binds before ||, so a config file
				// that already exists locally is never downloaded again.
				if(alreadyExists == null || !alreadyExists.IsConfigFile && alreadyExists.Hash != desc.Hash)
					filesToUpdate.Add(desc);
			}
			Log.Debug("Files to download:");
			Log.Debug(filesToUpdate);
			return filesToUpdate;
		}

		public static bool NeedUpdate(ApplicationDescription local,ApplicationDescription description) {
			// An update is needed exactly when at least one file would be downloaded.
			return GetFilesToDownload(local, description).Count > 0;
		}

		public static bool LoadDescriptions(string appFolder, string serverAddress, out ApplicationDescription local, out ApplicationDescription description) {
			// The local scan runs outside any try, so its exceptions reach the caller; only a
			// failed server manifest yields false.
			local = PrepareLocalDescription(appFolder);
			description = DownloadDescription(serverAddress);
			return description != null;
		}
	}
}
