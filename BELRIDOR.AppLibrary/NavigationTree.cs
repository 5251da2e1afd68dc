/*
 * Builds a collapsed silver notice panel that holds wrapped text above an indeterminate progress
 * bar, both inside an inner panel with an 8-unit margin. The panel and its bar start collapsed, so
 * callers must change Visibility to show either one. ShowException only fills the text with the
 * exception's long form and leaves visibility as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.IO.IsolatedStorage;
using BELRIDOR.FoundationLibrary;
using Ionic.Zip;
using System.CodeDom.Compiler;
using System.Windows.Markup;
using System.Windows.Baml2006;

namespace BELRIDOR.AppLibrary
{
    public class PaneNote : StackPanel  
    {
        public TextBlock TextBlock { get; set; } 

        public ProgressBar ProgressBar { get; set; }

        public StackPanel Body { get; set; }

        static PaneNote()
        {
        }

        public PaneNote()
        {
            this.Visibility = Visibility.Collapsed;
            this.Background = Brushes.Silver;
            Body = new StackPanel();
            Body.Margin = new Thickness(8,8,8,8);
            this.Children.Add(Body);
            TextBlock = new TextBlock();
            TextBlock.TextWrapping = TextWrapping.Wrap;
            // The 8-unit bottom margin keeps the text apart from the progress bar beneath it.
            TextBlock.Margin = new Thickness(0, 0, 0, 8);
            Body.Children.Add(TextBlock);
            ProgressBar = new ProgressBar();
            ProgressBar.Height = 16;
            ProgressBar.Visibility = Visibility.Collapsed;
            ProgressBar.IsIndeterminate = true;
            Body.Children.Add(ProgressBar);
        }

         public void ShowException(string caption, Exception ex)
         {
             TextBlock.Text = ex.ToLongString(caption);
         }
    }
}
