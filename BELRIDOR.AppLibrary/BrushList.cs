/*
 * Names the brush lists: named, named linear and radial, system, user-defined and IsUse.
 */
using System.Resources;
using System.Windows;

namespace BELRIDOR.AppLibrary
	{
	using BELRIDOR.FoundationLibrary;

	public enum BrushList
		{
		Named,
		NamedLinearHorizontal,
		NamedLinearVertical,
		NamedRadial,
		System,
		UserDefined,
		IsUse,
		}
	}
