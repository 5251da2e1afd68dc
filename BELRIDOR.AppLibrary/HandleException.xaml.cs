/*
 * Maps each ApplicationArea value to a readable label, and supplies the code-behind for the
 * exception-handling content. The control only loads its XAML layout when it is built.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ApplicationAreaUIValueCollection : UIValueCollection
    {
        /// <summary>
        /// Both flags are passed unchanged to the base collection; the eight Add calls then pair
        /// each area with its label in a fixed order.
        /// </summary>
        public ApplicationAreaUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            this.Add(ApplicationArea.General, "General");
            this.Add(ApplicationArea.OpeningFile, "Opening a file");
            this.Add(ApplicationArea.SavingFile, "Saving a file");
            this.Add(ApplicationArea.PropertiesPane, "The properties pane");
            this.Add(ApplicationArea.HelpSystem, "The help system");
            this.Add(ApplicationArea.RichTextEditor, "The rich text editor");
            this.Add(ApplicationArea.ResourceEditor, "The resource editor");
            this.Add(ApplicationArea.ImageEditor, "The image editor");
        }
    }

    /// <summary>
    /// Interaction logic for HandleExceptionContent.xaml
    /// </summary>
    public partial class HandleExceptionContent : UserControl
    {
        public HandleExceptionContent()
        {
            // Loads the XAML-defined layout; named elements from the markup are usable only after
            // this call.
            this.InitializeComponent();
        }
    }
}
