/*
 * Exposes two controls of the XAML view as string properties: CurrentFile reads and writes
 * _mCurrent and SelectedFile reads and writes registry_all_file, converting through
 * GetControlString and SetControlValue.
 */
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using System.Xml.Serialization;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// Interaction logic for SetStartupFileContent.xaml
	/// </summary>
	public partial class SetStartupFileContent : UserControl {
		public string CurrentFile {
			get {
				return _mCurrent.GetControlString();
			}
			set {
				_mCurrent.SetControlValue(value);
			}
		}
		public string SelectedFile {
			get {
				return registry_all_file.GetControlString();
			}
			set {
				registry_all_file.SetControlValue(value);
			}
		}
		public SetStartupFileContent() {
			InitializeComponent();
		}
	}
}
