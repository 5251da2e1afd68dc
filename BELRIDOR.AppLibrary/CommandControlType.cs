/*
 * Lists control kinds: button, combo box, label, labeled combo box, and progress.
 */
using System;
using System.Windows;

namespace BELRIDOR.AppLibrary
	{
	public enum CommandControlType
		{
		Button,
		ComboBox,
		Label,
		LabeledComboBox,
		Progress
		}
	}
