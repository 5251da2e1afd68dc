/*
 * Puts two gradient placeholder pages into a FrameSimulator so that the frame's DefaultTransition
 * can be watched. The constructor builds both pages, shows PreviousSlide and then gives the frame
 * a new AnimationFactory as its default transition. Each mouse-up navigates to whichever page is
 * not showing, so every click plays the transition once. UsedTransition and the frame hold the
 * same AnimationFactory instance, so a caller that changes UsedTransition's settings changes what
 * the next click plays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
	public class TransitionPreview : UserControl
	{
		public FrameSimulator Frame
		{
			get;
			set;
		}

		public PageSimulator PreviousSlide
		{
			get;
			set;
		}

		public PageSimulator NextSlide
		{
			get;
			set;
		}
		public AnimationFactory UsedTransition
		{
			get;
			set;
		}

		public TransitionPreview()
		{
			// Created before the pages so that the same instance can be handed to the frame at the
			// end of the constructor.
			this.UsedTransition = new AnimationFactory();
			Border border = new Border();
			// Red/orange page; it is stored in NextSlide even though its caption says "Previous".
			border.Background = new RadialGradientBrush(Colors.Red, Colors.Orange);
			StackPanel stackPanel = new StackPanel();
			stackPanel.Margin = new Thickness(16.0);
			border.Child = stackPanel;
			TextBlock textBlock = new TextBlock();
			stackPanel.Children.Add(textBlock);
			Run run = new Run();
			run.Text = "Previous (click to animate)";
			textBlock.Inlines.Add(run);
			this.NextSlide = new PageSimulator();
			this.NextSlide.Content = border;
			Border border2 = new Border();
			// Blue page; it is stored in PreviousSlide, which is the page the frame shows first.
			border2.Background = new RadialGradientBrush(Colors.Blue, Colors.LightBlue);
			StackPanel stackPanel2 = new StackPanel();
			stackPanel2.Margin = new Thickness(16.0);
			border2.Child = stackPanel2;
            textBlock = new TextBlock();
			stackPanel2.Children.Add(textBlock);
            run = new Run();
			run.Text = "Next (click to animate)";
			textBlock.Inlines.Add(run);
			this.PreviousSlide = new PageSimulator();
			this.PreviousSlide.Content = border2;
			this.Frame = new FrameSimulator();
			this.Content = this.Frame;
			// The first navigation happens before DefaultTransition is assigned.
			this.Frame.Navigate(this.PreviousSlide);
			this.Frame.DefaultTransition = this.UsedTransition;
		}

		protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			// Compares by reference; any content other than PreviousSlide, including none, sends
			// the frame back to PreviousSlide.
			if (this.Frame.OriginalContent == this.PreviousSlide)
			{
				this.Frame.Navigate(this.NextSlide);
			}
			else
			{
				this.Frame.Navigate(this.PreviousSlide);
			}
		}
	}
}
