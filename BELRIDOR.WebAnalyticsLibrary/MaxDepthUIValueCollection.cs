using BELRIDOR.FoundationLibrary;
using BELRIDOR;

#if WPF
using System.Windows.Controls;
using System.Windows;
#elif APPKIT
using MonoTouch.Foundation;
using MonoTouch.UIKit;
#endif

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class MaxDepthUIValueCollection : BELRIDOR.AppLibrary.UIValueCollection
	{
		public MaxDepthUIValueCollection() : this(false, false) { }

		public MaxDepthUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(1, "1");
			Add(2, "2");
			Add(3, "3");
			Add(4, "4");
			Add(5, "5");
			Add(6, "6");
			Add(7, "7");
			Add(8, "8");
			Add(9, "9");
			Add(10, "10");
		}

	}
}
