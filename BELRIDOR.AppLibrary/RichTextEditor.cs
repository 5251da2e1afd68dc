using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Xml.Xsl;

namespace BELRIDOR.AppLibrary
{
    public partial class RichTextEditor : Editor
    {
    }
}
