/*
 * A contract exposing a control's items as a non-generic enumerable, so callers need not know the
 * concrete control type.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public interface IItemsControl
		{
		IEnumerable ItemCollection { get; }
		}
	}
