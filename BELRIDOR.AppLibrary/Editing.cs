/*
 * Two commands built on WPF EditingCommands: IgnoreSpellingError labelled "Ignore All", and a
 * checkable left-align command shown as an icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using E = System.Windows.Documents.EditingCommands;

namespace BELRIDOR.AppLibrary
{
	public class TextIgnoreSpellingErrorCommand : Command
	{
		public TextIgnoreSpellingErrorCommand() :
			base(E.IgnoreSpellingError)
		{
			Text = "Ignore All";
		}
	}

	public class FormatTextAlignLeftCommand : Command
	{
		public FormatTextAlignLeftCommand() :
			base(E.AlignLeft)
		{
			IsCheckable = true;
			Text = "Left";
			IconLabelRelationship = IconLabelRelationship.Icon;
		}
	}
}
