/*
 * Wraps a WinForms open-file dialog so each named dialog reopens where it was last used: Run reads
 * the saved folder, filter index and file name from the shared "FileDialogs" registry key, shows
 * the dialog owned by a WPF window, then writes those values back. The Add methods build the
 * pipe-separated Filter string and count filters in NextFilterIndex, which lets OpenAsMap tie a
 * filter's 1-based index to an OpenAs value. SelectedFile and SelectedFiles read that map back
 * through the chosen FilterIndex, so filters and mappings must be added before Run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BELRIDOR.FoundationLibrary;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// A CustomOpenFileDialog object wraps the .Net OpenFileDialog and overrides Windows registry read/write
	/// to restore the dialog (the most recently used one) by name.
	/// </summary>
	public class CustomOpenFileDialog : Disposable {
		#region Public Properties
		public string Name { // registry dialog name
			get;
			set;
		}
		public IUrl DefaultFolder { 
			get;
			set;
		}
		public System.Windows.Forms.OpenFileDialog InnerDialog {
			get;
			set;
		}
		public string FileName {
			get {
				return InnerDialog.FileName;
			}
			set {
				InnerDialog.FileName = value;
			}
		}
		public bool Multiselect {
			get {
				return InnerDialog.Multiselect;
			}
			set {
				InnerDialog.Multiselect = value;
			}
		}
		/// <summary>
		/// The OpenAs value depends on the filter chosen, not on the file's extension; a filter
		/// with no map entry assigns no OpenAs here.
		/// </summary>
		public IUrl SelectedFile {
			get {
				Url file = new Url(InnerDialog.FileName);
				if(OpenAsMap != null) {
					string openAs = null;
					if(OpenAsMap.TryGetValue(InnerDialog.FilterIndex, out openAs)) {
						file.OpenAs = openAs;
					}
				}
				return file;
			}
		}
		public IEnumerable<IUrl> SelectedFiles {
			get {
				foreach(string file in InnerDialog.FileNames) {
					Url tfile = new Url(file);
					if(OpenAsMap != null) {
						string openAs = null;
						if(OpenAsMap.TryGetValue(InnerDialog.FilterIndex, out openAs)) {
							tfile.OpenAs = openAs;
						}
					}
					yield return tfile;
				}
			}
		}
		public string InitialDirectory {
			get {
				return InnerDialog.InitialDirectory;
			}
			set {
				InnerDialog.InitialDirectory = value;
			}
		}
		public string DefaultExtension {
			get {
				return InnerDialog.DefaultExt;
			}
			set {
				InnerDialog.DefaultExt = value;
			}
		}
		#endregion
		#region Internal Properties
		/// <summary>
		/// Count of filters added so far; since WinForms filter indexes start at 1, it equals the
		/// index of the last filter added.
		/// </summary>
		internal int NextFilterIndex {
			get;
			set;
		}
		internal Dictionary<int, string> OpenAsMap {
			get;
			set;
		}
		#endregion
		public CustomOpenFileDialog(string name) {
			this.Name = name;
			OpenAsMap = new Dictionary<int, string>();
			InnerDialog = new System.Windows.Forms.OpenFileDialog();
			InnerDialog.AddExtension = true;
			InnerDialog.Multiselect = false;
			InnerDialog.CheckFileExists = true;
		}
		protected override void Clear() {
			if(InnerDialog != null) {
				InnerDialog.Dispose();
			}
		}

		public bool? Run(UIElement r) {
			Window win = Window.GetWindow(r);
			return  Run(win);
		}
		public bool? Run(Window refw) {
			using(Registry regCustomFileDialog = new Registry(Registry.Shared, "FileDialogs")) {
				string initialDirectory = regCustomFileDialog.GetString(Name, (string)null);
				// A saved folder that no longer exists is ignored, and DefaultFolder is then not
				// used either; it applies only when nothing was saved.
				if(initialDirectory != null) {
					if(FileSystem.Default.DoesFolderExist(new Url(initialDirectory))) {
						InnerDialog.InitialDirectory = new Url(initialDirectory).ToFileSystemPath();
					}
				} else if(DefaultFolder != null) {
					InnerDialog.InitialDirectory = DefaultFolder.ToFileSystemPath();
				}
				string name = regCustomFileDialog.GetString(Name + "/Name", (string)null);
				int filterIndex = regCustomFileDialog.GetInt(Name + "/FilterIndex", 0);
				// Zero means nothing was saved, so the dialog keeps its own filter index.
				if(filterIndex > 0) {
					InnerDialog.FilterIndex = filterIndex;
				}
				// A saved name fills only an empty FileName, so a name the caller set wins.
				if(!name.IsNull() && FileName.IsNull()) {
					FileName = name;
				}
				bool? result = null;
				Win32Window w32wnd = new Win32Window(refw);
				DialogResult dr = InnerDialog.ShowDialog(w32wnd);
				if(dr == DialogResult.OK || dr == DialogResult.Yes) {
					result = true;
				} else if(dr == DialogResult.Cancel) {
					result = false;
				}
				// State is saved whatever the result, so a cancelled dialog also records its
				// folder, filter index and name.
				IUrl currentLocation = new Url(InnerDialog.FileName);
				string folder = currentLocation.ToFolderPath();
				regCustomFileDialog.Set(Name, folder);
				regCustomFileDialog.Set(Name + "/FilterIndex", InnerDialog.FilterIndex);
				regCustomFileDialog.Set(Name + "/Name", currentLocation.Name);
				return result;
			}
		}
		public void AddAll() {
			AddPattern("All Files", "*.*");
		}

		public void AddExtension(string fileType, string extension) {
			// Example: with Filter empty, AddExtension("Text", "txt") sets "Text (*.txt)|*.txt";
			// later calls prepend "|".
			NextFilterIndex++;
			string currentfilter = String.Format("{0} (*.{1})|*.{1}", fileType, extension);
			if(InnerDialog.Filter != "") {
				currentfilter = "|" + currentfilter;
			}
			InnerDialog.Filter += currentfilter;
		}

		public void AddExtension(FileExtensionInfo info) {
			if(info.OpenAs != null) {
				// Keyed by NextFilterIndex + 1 because the filter added next takes that index:
				// after two filters the key is 3, and AddExtensionLists then raises
				// NextFilterIndex to 3.
				OpenAsMap[NextFilterIndex + 1] = info.OpenAs;
			}
			AddExtensionList(info.Type, new object[] { info.ExtensionList });
		}
		public void AddExtensionLists(string fileType, params object[] extensionLists) {
			ExtensionList joined = new ExtensionList();
			// The foreach casts each argument to string, so a non-string argument throws.
			foreach(string elstr in extensionLists) {
				ExtensionList el = new ExtensionList(elstr);
				joined.AddUnique(el);
			}
			NextFilterIndex++;
			string currentfilter = String.Format("{0} ({1})|{1}", fileType, joined.ToPatternList());
			if(InnerDialog.Filter != "") {
				currentfilter = "|" + currentfilter;
			}
			InnerDialog.Filter += currentfilter;
		}

		public void AddExtensionList(string fileType, params object[] extensionLists) {
			AddExtensionLists(fileType, extensionLists);
		}
		public void AddExtensionOpenAs(string fileType, string extensionList, string openas) {
			if(openas != null) {
				OpenAsMap[NextFilterIndex + 1] = openas;
			}
			AddExtensionList(fileType, extensionList);
		}
		public void AddPattern(string fileType, string pattern) {
			NextFilterIndex++;
			string currentfilter = String.Format("{0} ({1})|{1}", fileType, pattern);
			if(InnerDialog.Filter != "") {
				currentfilter = "|" + currentfilter;
			}
			InnerDialog.Filter += currentfilter;
		}
	}
}
