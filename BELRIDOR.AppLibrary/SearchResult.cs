using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// The matches found by a search query or one of its operators.
	/// </summary>
	public class SearchResult : List<SearchMatch>
		{
		/// <summary>
		/// The order is whatever the filler added. Search sorts its own result by ranking.
		/// </summary>
		public SearchResult()
			{
			}
		}
	}
