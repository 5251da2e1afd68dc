/*
 * Holds one page-path filter as a kind plus text, parsed from strings of the form "kind:text".
 * ToString writes the lowercased kind name, a colon and the text, which the string constructor
 * reads back to the same kind and text for each of the five kinds.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class QueryPathFilter
	{
		public string Text { get; set; }
		public Type FilterType { get; set; }

		public enum Type { Substring, Regex, Starts, Ends, Extensions }

		public QueryPathFilter( Type t, string text )
		{
			FilterType = t;
			Text = text;
		}

		/// <summary>
		/// Prefixes are matched case-sensitively in this order and then stripped; text with none of
		/// them becomes a Substring filter on the whole text, so "news" and "substring:news" are
		/// equivalent.
		/// </summary>
		public QueryPathFilter( string text )
		{
			// Parse the text
			if( text.StartsWith( "regex:" ) ) {
				FilterType = Type.Regex;
				Text = text.Substring( "regex:".Length );
				return;
			}

			if( text.StartsWith( "substring:" ) ) {
				FilterType = Type.Substring;
				Text = text.Substring( "substring:".Length );
				return;
			}

			if( text.StartsWith( "ends:" ) ) {
				FilterType = Type.Ends;
				Text = text.Substring( "ends:".Length );
				return;
			}

			if( text.StartsWith( "starts:" ) ) {
				FilterType = Type.Starts;
				Text = text.Substring( "starts:".Length );
				return;
			}

			if( text.StartsWith( "extensions:" ) ) {
				FilterType = Type.Extensions;
				Text = text.Substring( "extensions:".Length );
				return;
			}

			FilterType = Type.Substring;
			Text = text;
		}

		public override string ToString()
		{
			return "{0}:{1}".Fmt( FilterType.ToString().ToLower(), Text );
		}
	}
}
