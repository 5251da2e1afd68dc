/*
 * Builds Map from each Map element under Root: Name is the alias and Link is resolved against
 * ContentFolder. Entries without a name are skipped, and a repeated name keeps its last link.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class FlareAliasHelpSystemFile : HelpSystemFile
	{
		#region Properties

		public System.Collections.Generic.Dictionary<string, IUrl> Map { get; private set; }

		#endregion
		#region Methods

		protected override void Cache()
		{
			Map = new System.Collections.Generic.Dictionary<string, IUrl>();

			foreach (var xMap in Root.XElements("Map"))
			{
				var alias = xMap.GetString("Name");

				if (alias.IsNull())
					continue;

				var link = xMap.GetUrl("Link", ContentFolder);
				Map[alias] = link;
			}
		}
		#endregion
	}
}
