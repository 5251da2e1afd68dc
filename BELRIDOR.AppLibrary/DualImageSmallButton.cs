/*
 * Shows a toggle button whose template holds a normal and a checked image, filled through the two
 * image properties or, when the template is applied, from the button's Command. Both properties
 * look up the template parts on each access, so they work only once the template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;


namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// A button with dual images for Checked, Normal, and Disabled
	/// </summary>
	public class DualImageSmallButton : ToggleButton
	{
		public ImageSource NormalImageSource
		{
			get
			{
				Image i1 = (Image)GetTemplateChild("PART_NormalIcon");
				return i1.Source;
			}
			set
			{
				Image i1 = (Image)GetTemplateChild("PART_NormalIcon");
				i1.Source = value;
			}
		}

		public ImageSource CheckedImageSource
		{
			get
			{
				Image i1 = (Image)GetTemplateChild("PART_CheckedIcon");
				return i1.Source;
			}
			set
			{
				Image i1 = (Image)GetTemplateChild("PART_CheckedIcon");
				i1.Source = value;
			}
		}

		public DualImageSmallButton()
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			Command c = this.Command as Command;
			if (c != null)
			{
				// A Command with no Owner yet is registered with this button and given it as its
				// Control; either way its two images are copied in.
				if (c.Owner == null)
				{
					c.Register(this);
					c.Control = this;
				}

				Image i1 = (Image)GetTemplateChild("PART_NormalIcon");
				Image i2 = (Image)GetTemplateChild("PART_CheckedIcon");

				i1.Source = c.ImageSource;
				i2.Source = c.CheckedImageSource;
			}
		}
	}
}
