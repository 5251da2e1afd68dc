using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page that writes a web page showing the image of the image editor, with a title, a heading
	/// and a paragraph. The image (and a small copy of it, linking to the image) can be saved beside the page.
	/// A template file, if given, is the page to write: its [[Title]], [[Heading]], [[Paragraph]] and [[Image]]
	/// are replaced; else a plain HTML page is written.
	/// </summary>
	public class GenerateWebPageDialogPage : DialogPage<GenerateWebPagePageContent>
	{
		/// <summary>
		/// The file of the image
		/// </summary>
		public IUrl ImageFile { get; set; }

		/// <summary>
		/// The image, saved beside the page when asked
		/// </summary>
		public ImageDocument ImageDocument { get; set; }

		public GenerateWebPageDialogPage()
		{
			this.DialogTitle = "Generate Web Page";
			this.InitializeComponent();
		}

		/// <summary>
		/// Proposes a page beside the image, titled with the image name, unless earlier values are kept.
		/// </summary>
		public override void LoadFromBackend()
		{
			base.LoadFromBackend();
			// ImageFile must be set before the page loads.
			Content._mText.Text = "Generates a web page showing {0}.".Fmt(ImageFile.Name.Quote());
			// An image "photo.png" proposes "photo.html" beside it.
			Content.registry_all_File.AssureInitialControlValue(ImageFile.ToExtension("html").ToFileSystemPath());
			Content.registry_all_Title.AssureInitialControlValue(ImageFile.NameWithoutExtension);
		}

		public override bool ValidateInput()
		{
			if (!ValidateOverwriteFilePath(Content.registry_all_File, true)) return false;
			if (!ValidateFileExists(Content.registry_all_Template, false)) return false;
			// The width is checked only when a small image is asked for, within 1 to 10000.
			if (Content.registry_all_SaveSmallImage.IsChecked.IsTrue() && !ValidateInteger(Content.registry_all_SaveSmallImageWidth, 1, 10000, true)) return false;
			return base.ValidateInput();
		}

		/// <summary>
		/// Writes the images and the page.
		/// </summary>
		public override bool AcceptInput()
		{
			IUrl page = Content.registry_all_File.GetControlUrl();
			IUrl image = ImageFile;
			if (Content.registry_all_SaveImage.IsChecked.IsTrue())
			{
				// The saved copy keeps the image name in the page's folder. Otherwise the page
				// links to the original file.
				image = page.ToName(ImageFile.Name);
				ImageDocument.Save(image);
			}

			string title = Content.registry_all_Title.GetControlString("");
			string heading = Content.registry_all_Heading.GetControlString("");
			string paragraph = Content.registry_all_Paragraph.GetControlString("");

			XElement img = new XElement("img", new XAttribute("alt", title));
			XElement shown = img;
			if (Content.registry_all_SaveSmallImage.IsChecked.IsTrue())
			{
				// "photo.png" gives "photo_small.png" beside the page. The small image links to
				// the full one.
				IUrl small = page.ToName(ImageFile.Name).ToNameKeepingExtension(ImageFile.NameWithoutExtension + "_small");
				ImageDocument.ScaleToWidth(Content.registry_all_SaveSmallImageWidth.GetControlInt(0)).Save(small);
				img.SetAttributeValue("src", small.ToRelative(page).ToString());
				shown = new XElement("a", new XAttribute("href", image.ToRelative(page).ToString()), img);
			}
			else
			{
				img.SetAttributeValue("src", image.ToRelative(page).ToString());
			}

			string template = Content.registry_all_Template.GetControlString(null);
			string text;
			if (!template.IsNull())
			{
				// The text values are XML-escaped before going into the template; the image markup
				// goes in as is.
				text = FileSystem.Default.ReadString(new Url(template))
					.Replace("[[Title]]", new XText(title).ToString())
					.Replace("[[Heading]]", new XText(heading).ToString())
					.Replace("[[Paragraph]]", new XText(paragraph).ToString())
					.Replace("[[Image]]", shown.ToString());
			}
			else
			{
				XElement html = new XElement("html",
					new XElement("head", new XElement("title", title)),
					new XElement("body", new XElement("h1", heading), new XElement("p", paragraph), new XElement("p", shown)));
				text = html.ToString();
			}
			// The page is written last, after the images it refers to.
			FileSystem.Default.WriteUrl(text, page);

			return base.AcceptInput();
		}
	}
}
