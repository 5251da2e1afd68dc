/*
 * Hosts a content element of type T inside a dialog page. The constructor creates the element,
 * CreatePageContent hands that same instance to the base page, and EndInitializeComponent1
 * prepares its layout before the base finishes initializing.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class DialogPage <T> : DialogPageBase where T: FrameworkElement, new()
	{
		T _mContentControl;

		#region Content - T
		public T Content
		{
			get { return _mContentControl; }
		}
		#endregion

		public DialogPage()
		{
			HorizontalAlignment = HorizontalAlignment.Stretch;
			VerticalAlignment = VerticalAlignment.Stretch;
			EnableCompileOnLoad = true;
			_mContentControl = new T();
		}


		protected override UIElement CreatePageContent()
		{
			return _mContentControl;
		}


		protected override void EndInitializeComponent1()
		{
			// try to autoconvert the file information into the controls
			_mContentControl.AutoConvertContent();

			_mContentControl.Margin = new Thickness(ContentMargin, ContentMargin, ContentMargin, ContentMargin);
			_mContentControl.HorizontalAlignment = HorizontalAlignment.Stretch;
			_mContentControl.VerticalAlignment = VerticalAlignment.Stretch;
			// The designed size is read before Width and Height are cleared to NaN, so it is kept
			// as the original size. When no startup size was given and the width is set, it also
			// becomes the dialog's startup size. Clearing the size lets the content stretch with
			// the dialog.
			OriginalContentWidth = _mContentControl.Width;
			OriginalContentHeight = _mContentControl.Height;
			if(StartupSize == null && !OriginalContentWidth.IsNaN())
				StartupSize = new Size(OriginalContentWidth, OriginalContentHeight);
			_mContentControl.Height = double.NaN;
			_mContentControl.Width = double.NaN;

			base.EndInitializeComponent1();
		}


		protected override void InitialLoadFromBag()
		{
			base.InitialLoadFromBag();

			// When the content is a Pane, its selected page also loads from the bag.
			Pane optionalPane = (Content as Pane);
			if(optionalPane != null)
			{
				DialogPageBase selectedPage = optionalPane.PageSelector.SelectedPage;
				if(selectedPage != null)
					selectedPage.InitialLoadFromBagCore();
			}
		}
	}
}
