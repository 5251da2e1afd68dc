/*
 * Defines a fixed-width tooltip keyed by a context-help id. It wraps a NoteContainer that shows a
 * placeholder naming the id, and has an empty Border in its bottom panel for later content.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class CustomToolTip : UserControl
    {
        public NoteContainer Note { get; set; }

        public Border InnerContent { get; set; }
        
        public string ContextHelpId { get; set; }

        public bool IsTopicLoaded { get; set; }

        public bool TopicIsUnused { get; set; }

        public CustomToolTip(string contextHelpId)
        {
            this.MinHeight = 16;
            this.Width = 320;
            this.ContextHelpId = contextHelpId;
            this.InnerContent = new Border();

            this.Note = new NoteContainer();
            this.Note.NoteText = string.Format("Undefined ToolTip ID: {0}", contextHelpId);
            // InnerContent is placed inside the note's bottom panel, so content assigned to it
            // later appears below the placeholder text.
            this.Note.Bottom.Children.Add(this.InnerContent);

            this.Note.PaneNote.Background = Brushes.Transparent;
            this.Content = this.Note;
        }
    }
}
