/*
 * Keeps a named, most-recent-first URL list that loads from and saves to settings under its Name;
 * Push returns an updated copy.
 */
using BELRIDOR.FoundationLibrary;
using System.Collections.Generic;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
	public class
	RecentFilesCollection:
		IUrlList
	{
		/// <summary>
		/// Only Push trims to this cap; Load and the constructors keep every entry.
		/// </summary>
		int
	_mMax = 16;
		public string
	Name { get; set; }
		public
	RecentFilesCollection( string name )
	{ Name = name; }
		public
	RecentFilesCollection
	(	string name
	,	IEnumerable<IUrl> list
	)
	{ Name = name; AddRange(list); }

		public void
	Load( PersistentSettings s )
	{ Clear(); AddRange( s.GetUrlList( Name ) ); }

		public RecentFilesCollection
	Push( IUrl url )
	{
		var x = new RecentFilesCollection( Name );
		x.AddRange( ((IEnumerable<IUrl>)this) );
		x.RemoveEqual( url );
		x.Insert( 0, url );

		// With 16 entries and a new URL, the insert makes 17, so the last one is dropped.
		while( x.Count > _mMax )
		{ x.RemoveAt( x.Count - 1 ); }

		return x;
	}

		public void
	Save( PersistentSettings s )
	{ s.Set( Name, (IEnumerable<IUrl>)this ); }
	}
}
