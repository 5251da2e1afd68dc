/*
 * Kinds of brush: none, solid, linear or radial.
 */
namespace BELRIDOR.AppLibrary
	{
	public enum BrushType
		{
		None,
		Solid,
		Linear,
		Radial
		}
	}
