/*
 * Names the application's areas: general, opening and saving files, properties pane, help and
 * editors.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public enum ApplicationArea
		{
		General,
		OpeningFile,
		SavingFile,
		PropertiesPane,
		HelpSystem,
		RichTextEditor,
		ResourceEditor,
		ImageEditor
		}
	}
