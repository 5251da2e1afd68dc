/*
 * Wraps the Windows Forms folder picker for WPF callers and remembers the last folder chosen for
 * each dialog name. Run reads the stored path for Name from the shared registry section
 * "FileDialogs" and falls back to DefaultFolder. It then shows the dialog owned by the WPF window,
 * stores whatever path the dialog holds, and maps the dialog result to a nullable bool.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Forms = System.Windows.Forms;
using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
{
	/*
	 * NOTE: WPF DOES NOT HAVE A FOLDER BROWSING DIALOG
	 * 
	 */ 
	public class CustomFolderBrowserDialog : Disposable
	{
		#region Properties

		public string Name { get; set; }
		public IUrl DefaultFolder { get; set; }
		
		public Forms.FolderBrowserDialog InnerDialog { get; set; }

		/// <summary>
		/// Builds a new Url from the current SelectedPath on every read, so it holds a value even
		/// after a cancel.
		/// </summary>
		public IUrl SelectedFolder
		{
			get
			{
				var path = new Url(InnerDialog.SelectedPath);
				return path;
			}
		}
		#endregion
		#region Constructors

		public CustomFolderBrowserDialog(string name)
		{
			Name = name;
			InnerDialog = new Forms.FolderBrowserDialog();
		}
		#endregion
		#region Methods

		protected override void Clear()
		{
			if (InnerDialog != null)
				InnerDialog.Dispose();
		}

		public bool? Run(UIElement r)
		{
			var refw = Window.GetWindow(r);
			return Run(refw);
		}

		public bool? Run(Window refw)
		{
			bool? result = null;

			using (var reg = new Registry(Registry.Shared, "FileDialogs"))
			{
				var path = reg.GetString(Name);

				// A stored path whose folder no longer exists leaves SelectedPath as it is and
				// does not fall back to DefaultFolder.
				if (path != null)
				{
					if (FileSystem.Default.DoesFolderExist(new Url(path)))
						InnerDialog.SelectedPath = new Url(path).ToFileSystemPath();
				}
				else if (DefaultFolder != null)
				{
					if (!DefaultFolder.DoesFolderExist())
						FileSystem.Default.TryCreateFolder(DefaultFolder);

					InnerDialog.SelectedPath = DefaultFolder.ToFileSystemPath();
				}

				var services = new Win32Window(refw);
				var r = InnerDialog.ShowDialog(services);

				// OK or Yes gives true and Cancel gives false; any other result leaves null.
				if (r == Forms.DialogResult.OK || r == Forms.DialogResult.Yes)
					result = true;
				else
					if (r == Forms.DialogResult.Cancel)
						result = false;

				// The path is saved even after a cancel, so the next Run starts from it.
				string newpath = InnerDialog.SelectedPath;
				reg.Set(Name, newpath);

				return result;
			}
		}
		#endregion
	}
}
