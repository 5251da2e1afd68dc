using System.Windows;
using System.Windows.Controls;
using BELRIDOR.TemplateObjectModel;
using BELRIDOR.ApplicationLibrary.Properties;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
	public partial class ComboBoxBasicPageContent : UserControl
        {
        public ComboBoxBasicPageContent()
            {
            InitializeComponent();
            }
        }
    }
