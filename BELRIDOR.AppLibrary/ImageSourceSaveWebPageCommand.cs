using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ImageSourceSaveWebPageCommand : Command
    {
        public ImageSourceSaveWebPageCommand()
            : base()
        {
            Text = "Save as Web Page".Ellipses();
            ToolTip = "Generate a web page showing the image";
        }
    }
}
