using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using m = BELRIDOR.AppLibrary.UIElementExtensions;

namespace BELRIDOR.DocSetLibrary
{
}
