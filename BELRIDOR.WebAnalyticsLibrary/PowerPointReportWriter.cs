/*
 * Turns report content built by the XamlReportWriter base class into presentation slides through
 * an OpenOfficeLibrary PowerPointWriter. OpenTemplate must run before any other output method,
 * because it creates the writer they all use. Save ends that use by disposing the writer and
 * setting it to null. The text hooks SetTitle, SetSubTitle, SetBody, SetNotes and AddToNotes each
 * take the last block the base class appended to CurrentSection, pass it to the writer, then
 * remove it from the section. Charts and tables are rendered to PNG bitmaps and added as graphics,
 * and NewSlide and ContinueSlide reset the per-slide flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using BELRIDOR.AppLibrary;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using BELRIDOR.ChartLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	// Presentation notes
	// http://blogs.msdn.com/b/brian_jones/archive/2007/09/12/working-with-presentation-notesslide-part-of-office-open-xml-file-format.aspx

	public class PowerPointReportWriter : XamlReportWriter
	{
		/// <summary>
		/// Null until OpenTemplate runs, and null again after Save.
		/// </summary>
		BELRIDOR.OpenOfficeLibrary.PowerPointWriter _mPptWriter;

		public PowerPointReportWriter()
		{
		}

		protected override void Clear()
		{
			if (this._mPptWriter != null)
				this._mPptWriter.Dispose();
			base.Clear();
		}

		/// <summary>
		/// Creates the writer at TargetUrl; Save later copies that file when a different
		/// destination is given.
		/// </summary>
		public void OpenTemplate()
		{

			_mPptWriter = new BELRIDOR.OpenOfficeLibrary.PowerPointWriter();
			_mPptWriter.Create(this.TargetUrl);
		}


		/// <summary>
		/// Returns without output while DisableOutput is above zero; otherwise renders the chart at
		/// ImageDpi to a temporary PNG and adds it as a top-left graphic.
		/// </summary>
		public override void AddChart(CustomChart chart)
		{
			if (this.DisableOutput > 0)
				return;

			this.HasSlideBody = true;

			// Accomodate Blend
			chart.ForceLoadUsingWindow();

			BitmapSource bitmapSource = chart.RenderToBitmapUsingWindow(ImageDpi);

			// The temporary file is used only inside the DisposableUrl scope, so the writer must
			// take the graphic before the block ends.
			IUrl file = FileSystem.Default.GenerateTemporary("png");
			using (new DisposableUrl(file))
			{
				bitmapSource.Save(file);

				this._mPptWriter.GraphicStretch = Stretch.UniformToFill;
				this._mPptWriter.VerticalGraphicAlignment = VerticalAlignment.Top;
				this._mPptWriter.HorizontalGraphicAlignment = HorizontalAlignment.Left;
				this._mPptWriter.AddGraphic(file);
			}
		}

		/// <summary>
		/// The base class builds the table first, and the flags are set even for an empty table,
		/// which then produces no graphic.
		/// </summary>
		public override void AddTable(ReportTable datatable, int footerCount)
		{
			base.AddTable(datatable, footerCount);
			this.HasTable = true;
			this.HasSlideBody = true;

			// Skip empty tables
			if (datatable.Rows.Count == 0)
				return;


			// Relies on base.AddTable having appended a Table as the last block; any other block
			// type makes this cast throw.
			Table t = (Table) this.CurrentSection.Last();

			FlowDocument doc = new FlowDocument();
			doc.PagePadding = new Thickness(0);

			doc.Resources = ResourceFile.AcquireInternal();

			// A WPF block can belong to only one parent, so a clone goes into the new document and
			// the original stays in CurrentSection.
			doc.Blocks.Add(t.Clone<Table>());

			FlowDocumentScrollViewer view = new FlowDocumentScrollViewer();
			// The table is laid out in a 1000 by 600 viewer with scrollbars disabled, and Arrange
			// is called so its visuals exist before they are searched.
			view.Width = 1000;
			view.Height = 600;
			view.Document = doc;
			view.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
			view.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
			view.Arrange(new Rect());


			// Takes the first visual whose exact type is ContainerVisual; its DescendantBounds
			// give the size the table really uses, so the viewer is shrunk to that before
			// rendering. First throws if no such visual exists.
			ContainerVisual dAdorner = view.EnumerateVisualDecendents<ContainerVisual>()
				.First(p => p.GetType() == typeof(ContainerVisual));

			view.Height = dAdorner.DescendantBounds.Height;
			view.Width = dAdorner.DescendantBounds.Width;

			BitmapSource bitmapSource = view.RenderToBitmapUsingWindow(ImageDpi);

			IUrl file = FileSystem.Default.GenerateTemporary("png");
			using (new DisposableUrl(file))
			{
				bitmapSource.Save(file);

				this._mPptWriter.GraphicStretch = Stretch.UniformToFill;
				this._mPptWriter.VerticalGraphicAlignment = VerticalAlignment.Top;
				this._mPptWriter.HorizontalGraphicAlignment = HorizontalAlignment.Left;
				this._mPptWriter.AddGraphic(file);
			}
		}

		/// <summary>
		/// Keeps the title block in LastTitle so that ContinueSlide can repeat it on follow-on
		/// slides.
		/// </summary>
		public override void SetTitle()
		{
			LastTitle = this.CurrentSection.Last();

			_mPptWriter.AddSlideTitle(this.CurrentSection.Last());

			this.CurrentSection.Remove(this.CurrentSection.Last());

		}

		public override void SetSubTitle()
		{
			this.HasSlideSubtitle = true;

			_mPptWriter.AddSlideSubTitle(this.CurrentSection.Last());

			this.CurrentSection.Remove(this.CurrentSection.Last());
		}

		public override void SetBody()
		{
			this.HasSlideBody = true;

			_mPptWriter.AddSlideBody(this.CurrentSection.Last());

			this.CurrentSection.Remove(this.CurrentSection.Last());
		}

		/// <summary>
		/// Only the first call per slide takes effect; later calls return early and leave their
		/// block in CurrentSection until NewSlide or ContinueSlide clears HasNotes.
		/// </summary>
		public override void SetNotes()
		{
			if (this.HasNotes == true)
				return;

			this.HasNotes = true;
			_mPptWriter.Notes = this.CurrentSection.Last().Clone<Block>();

			this.CurrentSection.Remove(this.CurrentSection.Last());

		}

		/// <summary>
		/// Appends to the notes as a Section, creating one if none exists. If SetNotes already
		/// stored a block of another type, this throws NotImplementedException.
		/// </summary>
		public override void AddToNotes()
		{
			if (_mPptWriter.Notes == null)
				_mPptWriter.Notes = new Section();

			if (_mPptWriter.Notes is Section)
			{
				Section dNotes = _mPptWriter.Notes as Section;
				dNotes.Blocks.Add(this.CurrentSection.Last().Clone<Block>());

				this.CurrentSection.Remove(this.CurrentSection.Last());
			}
			else
				throw new NotImplementedException();
		}

		#region ContinueSlide

		/// <summary>
		/// Opens another slide with the previous title and resets the per-slide flags; the last
		/// footer, when one exists, becomes the default body.
		/// </summary>
		public override void ContinueSlide()
		{
			_mPptWriter.OpenNewSlide();
			_mPptWriter.AddSlideTitle(LastTitle);
			this.HasNotes = false;
			this.HasTable = false;
			this.HasSlideBody = false;
			this.HasSlideSubtitle = false;

			if (LastFooter != null)
				_mPptWriter.DefaultBody = LastFooter;
		}
		#endregion

		#region NewSlide
		/// <summary>
		/// SlideTypeOneShot overrides SlideType for this slide only and is then cleared. The layout
		/// and default body are set before OpenNewSlide so the new slide uses them.
		/// </summary>
		public override void NewSlide()
		{
			this.HasNotes = false;
			this.HasTable = false;
			this.HasSlideBody = false;
			this.HasSlideSubtitle = false;

			LastFooter = DefaultSlideBody;
							
			_mPptWriter.SetCurrentLayout(SlideType);

			if (this.SlideTypeOneShot != null)
			{
				this._mPptWriter.SetCurrentLayout(this.SlideTypeOneShot);
				SlideTypeOneShot = null;
			}

			_mPptWriter.DefaultBody = DefaultSlideBody;
			_mPptWriter.OpenNewSlide();
		}
		#endregion

		public override void AddHeading(int level, string text)
		{
			base.AddHeading(level, text);
		}

		public override void CloseSection()
		{
			base.CloseSection();
		}

		public override void AddParagraph(string text)
		{
			base.AddParagraph(text);
		}

		#region Footer Routines
		/// <summary>
		/// Remembered in LastFooter so continuation slides reuse the same footer.
		/// </summary>
		public override void SetFooter(Section text)
		{
			LastFooter = text;
			_mPptWriter.AddSlideBody(text);
		}
		#endregion

		/// <summary>
		/// Drops the writer's last slide and disposes the writer, so no further output is possible
		/// until OpenTemplate runs again.
		/// </summary>
		public override void Save(IUrl url)
		{
			this._mPptWriter.RemoveLastSlide();
			this._mPptWriter.Dispose();
			this._mPptWriter = null;

			if (url.Equals(this.TargetUrl) == false)
				FileSystem.Default.CopyFile(this.TargetUrl, url);
		}
	}
}
