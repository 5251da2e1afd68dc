/*
 * Lazily enumerates document-set entries: entries for files that hold a given variable name, file
 * URLs taken from DC when it is set or from the content folder on disk otherwise, and files
 * matching a semicolon-separated pattern list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using BELRIDOR.DocSetLibrary.DatabaseModel;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{
	public partial class DocSet : DisposableResponderController, INotifyPropertyChanged
	{
		IEnumerable<DocSetUIEntry> GetEntries(string name)
		{
			// The lock on DC stays held between yields, so it is released only when the caller
			// finishes or disposes the enumeration.
			lock (DC)
			{
				// Distinct gives one entry per file even when that file holds several variables
				// with this name.
				foreach (int fileID in DC.Variables.Where(l => l.Name == name).Select(p => p.FileID).Distinct())
				{
					File file = DC.Files.SingleOrDefault(p => p.ID == fileID);
					yield return DocSetUIEntry.GetShared(this, file);
				}
			}
		}
		public IEnumerable<IUrl> EnumerateAllEntries()
		{
			if (DC != null)
			{

				foreach (var file in EnumerateAllFiles())
				{
					IUrl url = GetAbsolutePath(file);
					yield return url;
				}
			}
			else
			{
				foreach (IUrl url in FileSystem.EnumerateAllFiles(ContentFolder))
				{
					yield return url;
				}
			}
		}
		public IEnumerable<File> EnumerateAllEntries1(string patternList)
		{
			// "*.a;*.b" runs two passes in that order, and a file matching both is yielded twice.
			string[] patterns = patternList.Split(';');
			foreach (string pattern in patterns)
			{
				foreach (File file in EnumerateAllFiles1(pattern))
				{
					yield return file;
				}
			}
		}
	}
}
