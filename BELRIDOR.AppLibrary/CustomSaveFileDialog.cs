/*
 * Wraps a WinForms SaveFileDialog. Filters are added one by one, and each call raises
 * NextFilterIndex. When run, the dialog opens in a chosen starting folder and restores the filter
 * stored under Name in the shared "FileDialogs" registry key. A confirmed choice saves the folder
 * and filter back. Filters must be added before Run, because a stored index is used only if it
 * falls within the filters added so far.
 */
using System;
using BELRIDOR.FoundationLibrary;
using System.Windows.Forms;
using System.Windows;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// A CustomSaveFileDialog object wraps the .Net SaveFileDialog and remembers, in the registry by dialog name,
	/// the folder and the file type last used.
	/// </summary>
	public class CustomSaveFileDialog : Disposable {
		#region Public Properties
		public string Name { // registry dialog name
			get;
			set;
		}
		public IUrl DefaultFolder {
			get;
			set;
		}
		public IUrl InitialFolder {
			get;
			set;
		}
		public System.Windows.Forms.SaveFileDialog InnerDialog {
			get;
			set;
		}
		/// <summary>
		/// The getter wraps FileName as it is, even when empty. The setter keeps a relative URL as
		/// text and turns an absolute one into a file system path.
		/// </summary>
		public IUrl SelectedFile {
			get {
				return new Url(InnerDialog.FileName);
			}
			set {
				if(value == null) {
					InnerDialog.FileName = "";
				} else {
					InnerDialog.FileName = value.IsRelative ? value.ToString() : value.ToFileSystemPath();
				}
			}
		}
		#endregion
		#region Internal Properties
		/// <summary>
		/// Equals the number of filters added, which is also the 1-based index of the last filter.
		/// </summary>
		internal int NextFilterIndex {
			get;
			set;
		}
		#endregion
		public CustomSaveFileDialog(string name) {
			this.Name = name;
			InnerDialog = new System.Windows.Forms.SaveFileDialog();
			InnerDialog.AddExtension = true;
			InnerDialog.OverwritePrompt = true;
		}
		/// <summary>
		/// Disposes the inner dialog when this object is disposed.
		/// </summary>
		protected override void Clear() {
			if(InnerDialog != null) {
				InnerDialog.Dispose();
			}
		}

		public bool? Run(UIElement r) {
			// Runs the dialog owned by the window that holds the element.
			Window win = Window.GetWindow(r);
			return Run(win);
		}
		public bool? Run(Window refw) {
			using(Registry regCustomFileDialog = new Registry(Registry.Shared, "FileDialogs")) {
				string lastDirectory = regCustomFileDialog.GetString(Name, (string)null);
				// Starting folder: InitialFolder if it exists, else the last stored folder if it
				// still exists, else DefaultFolder without checking it exists.
				if(InitialFolder != null && FileSystem.Default.DoesFolderExist(InitialFolder)) {
					InnerDialog.InitialDirectory = InitialFolder.ToFileSystemPath();
				} else if(lastDirectory != null && FileSystem.Default.DoesFolderExist(new Url(lastDirectory))) {
					InnerDialog.InitialDirectory = new Url(lastDirectory).ToFileSystemPath();
				} else if(DefaultFolder != null) {
					InnerDialog.InitialDirectory = DefaultFolder.ToFileSystemPath();
				}
				int filterIndex = regCustomFileDialog.GetInt(Name + "/FilterIndex", 0);
				// FilterIndex is 1-based, so 0 (nothing stored) and any index beyond the filters
				// added leave the dialog's own choice.
				if(filterIndex > 0 && filterIndex <= NextFilterIndex) {
					InnerDialog.FilterIndex = filterIndex;
				}
				bool? result = null;
				Win32Window w32wnd = new Win32Window(refw);
				DialogResult dr = InnerDialog.ShowDialog(w32wnd);
				// OK or Yes gives true, Cancel gives false, and any other result gives null.
				if(dr == DialogResult.OK || dr == DialogResult.Yes) {
					result = true;
				} else if(dr == DialogResult.Cancel) {
					result = false;
				}
				// Only a confirmed choice is remembered: the folder of the chosen file under Name,
				// and the filter under Name + "/FilterIndex".
				if(result == true) {
					IUrl currentLocation = new Url(InnerDialog.FileName);
					regCustomFileDialog.Set(Name, currentLocation.ToFolderPath());
					regCustomFileDialog.Set(Name + "/FilterIndex", InnerDialog.FilterIndex);
				}
				return result;
			}
		}
		public void AddAll() {
			AddPattern("All Files", "*.*");
		}

		public void AddExtension(string fileType, string extension) {
			AddExtensionList(fileType, extension);
		}

		public void AddExtensionList(string fileType, params object[] extensionLists) {
			ExtensionList joined = new ExtensionList();
			// Each argument must be a string, and each may hold several extensions. They are
			// merged with AddUnique into one pattern list.
			foreach(string elstr in extensionLists) {
				ExtensionList el = new ExtensionList(elstr);
				joined.AddUnique(el);
			}
			AddPattern(fileType, joined.ToPatternList());
		}

		/// <summary>
		/// AddPattern("All Files", "*.*") adds "All Files (*.*)|*.*"; later filters are appended
		/// after a "|".
		/// </summary>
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
