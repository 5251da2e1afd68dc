/*
 * Single-selection grid of new-file templates with an icon-and-text column and a type column.
 * Callers fill Templates and then call InitializeTemplates, which shows the templates and
 * preselects the first. SelectedTemplate reads the grid's current selection.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class TemplateSelector : UserControl
	{
		#region Properties

		public List<NewFileTemplate> Templates { get; private set; }

		public DataGridView Table { get; private set; }

		public NewFileTemplate SelectedTemplate
		{
			get { return Table.SelectedItem as NewFileTemplate; }
		}

		#endregion
		#region Constructors

		public TemplateSelector()
		{
			Templates = new List<NewFileTemplate>();

			Table = new DataGridView();
			Table.SelectionMode = SelectionMode.Single;
			Table.AddXmlDataTemplateColumn("TemplateName", "Template",
				"<StackPanel Orientation='Horizontal'><Image Source='{Binding ImageSource}' Width='16' Height='16' Margin='0,0,4,0' /><TextBlock Text='{Binding ImageText}' /></StackPanel>");
			Table.AddColumn("TemplateType", "Type");
			Content = Table;
		}

		#endregion
		#region Methods

		public void InitializeTemplates()
		{
			// The grid gets a snapshot array, so templates added later appear only after another
			// call. With an empty list, no row is preselected.
			Table.ItemsSource = Templates.ToArray();
			if (Templates.Count > 0)
				Table.SelectedIndex = 0;
		}

		#endregion
	}
}
