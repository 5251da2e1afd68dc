/*
 * Imports help content from a source location to a target, with controller exception state.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public interface IHelpSystemImporter : IController
	{
        void Import(IUrl source, IUrl target);
	}
}
