/*
 * Pairs a pane with a URL as a navigation record; both properties stay settable.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
public class NavigationEntry
{
    public Pane Pane {get; set;}
    public IUrl Url {get;set;}
    public NavigationEntry(Pane pane, IUrl url)
    {
        Pane = pane;
        Url = url;
    }
}
}
