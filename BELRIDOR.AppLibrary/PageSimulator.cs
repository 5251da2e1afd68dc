/*
 * User control that displays a copy of a page-like object. The copying constructor checks the
 * source type in this order: FlowDocument, Page, PageSimulator, then any other UIElement. Flow
 * documents are cloned into a CustomFlowDocumentComboViewer with its system toolbar off, and other
 * elements are cloned directly. If cloning throws, the exception text becomes the content. A null
 * or unrecognised source leaves the content empty. GetFirstResponder hands command routing to the
 * content when that content is a command responder.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Xml.Serialization;

namespace BELRIDOR.AppLibrary
{
	public class PageSimulator : System.Windows.Controls.UserControl, ICommandResponder
	{
		public PageSimulator()
			: base()
		{
			Loaded += new RoutedEventHandler(PageSimulator_Loaded);
		}

		public PageSimulator(object contentToCopy)
			: this()
		{
            // Page and PageSimulator are also UIElements, so they must be checked before the
            // generic UIElement branch.
            Page page = contentToCopy as Page;
            var ps = contentToCopy as PageSimulator;
            var uie = contentToCopy as UIElement;
            var flowDocument = contentToCopy as FlowDocument;

			if (flowDocument != null)
			{
				FlowDocument doc = null;
				try
				{
					doc = flowDocument.Clone<FlowDocument>();
				}
				catch (Exception exc)
				{
					this.Content = exc.ToLongString("Clone Flow Document");
					return;
				}
				var viewer = new CustomFlowDocumentComboViewer();
				viewer.EnableSystemToolBar = false;
				viewer.Document = doc;
				// The viewer uses the source document's resources, not the copy's.
				viewer.Resources = flowDocument.Resources;
				this.Content = viewer;
				return;
			}
			else if (page != null)
			{
				if (page.Content is FlowDocument)
				{
					FlowDocument doc = null;
					try
					{
						doc = (page.Content as FlowDocument).Clone<FlowDocument>();
					}
					catch (Exception exc)
					{
						this.Content=exc.ToLongString("Clone Flow Document");
						return;
					}

					var viewer = new CustomFlowDocumentComboViewer();
					viewer.EnableSystemToolBar = false;
					viewer.Document = doc;
					viewer.Resources = page.Resources;
					this.Content = viewer;
					return;
				}
				else
				{
                    try
                    {
                        this.Content = (page.Content as UIElement).Clone<UIElement>();
                    }
                    catch (Exception exc)
                    {
                        this.Content = exc.ToLongString("Clone Page");
                    }
                    return;
				}
			}
			else if (ps != null)
			{
				FlowDocument doc = ps.Content as FlowDocument;
				// For a simulator showing a FlowDocumentReader, the reader's document is what gets
				// copied.
				if (ps.Content is FlowDocumentReader)
					doc = (ps.Content as FlowDocumentReader).Document;

				if (doc != null)
				{
					FlowDocument doc1 = null;
					try
					{
						doc1 = doc.Clone<FlowDocument>();
					}
					catch (Exception exc)
					{
						this.Content = exc.ToLongString("Clone Flow Document");
						return;
					}

					var viewer = new CustomFlowDocumentComboViewer();
					viewer.EnableSystemToolBar = false;
					viewer.Document = doc1;
					// Here the resources come from the cloned document itself.
					viewer.Resources = doc1.Resources;
					this.Content = viewer;
					return;
				}
				else
				{
                    try
                    {
                        this.Content = (ps.Content as UIElement).Clone<UIElement>();
                    }
                    catch (Exception exc)
                    {
                        this.Content = exc.ToLongString("Clone Page Simulator");
                    }
                    return;
				}
			}
			else if(uie != null)
			{
                try
                {
                    SetContent(uie.Clone<UIElement>());
                    return;
                }
                catch (Exception exc)
                {
                    SetContent(exc.ToLongString("Clone Element"));
                    return;
                }
			}
		}

		protected void SetContent(object x)
		{
			this.Content = x;
		}

		public Storyboard Storyboard { get; set; }

		public void SelectPrimary()
		{
			if (Content is UIElement)
				(Content as UIElement).Focus();
			else
				Focus();
		}

		public UIElement InnerContent
		{
			// The cast throws when Content holds the exception text left by a failed clone.
			get { return (UIElement)Content; }
			set { Content = value; }
		}

		private void PageSimulator_Loaded(object sender, RoutedEventArgs e)
		{
		}

		public virtual object GetFirstResponder()
		{
			// Command routing starts at the content when it can respond, otherwise at this
			// control.
			if (Content is ICommandResponder)
				return (ICommandResponder)Content;

			return this;
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			// The simulator handles no commands of its own.
			return false;
		}
	}
}
