using System.Runtime.CompilerServices;

namespace BELRIDOR.FoundationLibrary {
	/// <summary>
	/// A disposable virtual file attached to a target URL. This is useful for creating temporary files for
	/// commands or otherwise. This class will ensure that the created temp file is always deleted at the
	/// appropriate time.
	/// </summary>
	public class DisposableUrl : Disposable {
		public IUrl Url {
			get;
			set;
		}

		/// <summary>
		/// Create a new <b>DisposableUrl</b> context. When this object is disposed the file will be deleted from the file system.
		/// </summary>
		/// <param name="url"></param>
		public DisposableUrl(IUrl url) {
			this.Url = url;
		}

		/// <summary>
		/// The existence check skips deletion when the file was never created or is already gone.
		/// base.Clear runs afterwards in either case.
		/// </summary>
		protected override void Clear() {
			if (Url.DoesFileExist()) {
				FileSystem.Default.TryDeleteFile(this.Url);
			}
			base.Clear();
		}
	}

}
