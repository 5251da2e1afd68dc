/*
 * A struct that holds the type, extension list and "open as" text for one file type.
 */
using System;

namespace BELRIDOR.FoundationLibrary {
	public struct FileExtensionInfo {
		public string Type { get; set; }

		public string ExtensionList { get; set; }

		public string OpenAs { get; set; }
	}
}
