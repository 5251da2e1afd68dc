/*
 * Observable collection for data binding that wraps each given IUrl in a UIUrl, keeping the order
 * of the list.
 */
using BELRIDOR.FoundationLibrary;
using System.Collections.ObjectModel;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Data-Binding collection of UIUrl objects
	/// </summary>
	public class UIUrlCollection : ObservableCollection<UIUrl>
	{
		public UIUrlCollection(IUrl url)
		{
			this.Add(new UIUrl(url));
		}
		public UIUrlCollection(IUrlList urls)
		{
			foreach (IUrl url in urls)
			{
				this.Add(new UIUrl(url));
			}
		}
	}
}
