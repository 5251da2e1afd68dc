/*
 * Open command for a recent URL, labeled with its Title, or its Name when Title is null.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class FileOpenRecentCommand : FileOpenThisCommand
		{
		public FileOpenRecentCommand(IUrl url)
			: base(url)
			{
			if(url.Title != null)
				{ Text = url.Title; } else { Text = url.Name; }
			}
		}
	}
