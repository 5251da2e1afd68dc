using BELRIDOR.FoundationLibrary;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// used for having access to files that aren't accesswithin an IUrl driven HelpSystemFolder
	/// </summary>
	public class FlareSkinHelpSystemFile : HelpSystemFile
	{
		//index
		public bool AutoSyncTOC
		{
			// Stored as the AutoSyncTOC attribute on the root element, with true passed to GetBool
			// as the default.
			get { return Root.GetBool("AutoSyncTOC", true); }
			set { Root.SetAttributeValue("AutoSyncTOC", value); }
		}
	}
}
