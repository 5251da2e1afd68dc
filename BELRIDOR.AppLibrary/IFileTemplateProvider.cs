/*
 * A contract to initialise a given template selector.
 */
namespace BELRIDOR.AppLibrary
	{
	public interface IFileTemplateProvider
		{
		void InitTemplateSelector(TemplateSelector sel);
		}
	}
