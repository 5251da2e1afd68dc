using System;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// A small reward entry for various in-game rewards
	/// </summary>
	public class TeldedorAccountRewardEntry : XElementPropertyHolder
	{
		/// <summary>
		/// Gets/sets a note to attach to the reward
		/// </summary>
		public string RewardNote
		{
			get
			{
				// A missing RewardNote element reads as an empty string, not null.
				return Element.GetElementString( "RewardNote", "" );
			}
			set
			{
				Element.SetElementValue( "RewardNote", value );
			}
		}

		/// <summary>
		/// Gets/sets the type of the reward entry
		/// </summary>
		public Reward? RewardType
		{
			get
			{
				// The getter never yields null even though the property is nullable.
				Reward x = Element.GetElementEnum<Reward>( "RewardType" );
				return x;
			}
			set
			{
				// Setting null removes the RewardType element, because XElement.SetElementValue
				// deletes the child on null; the same holds for the other setters.
				Element.SetElementValue( "RewardType", value );
			}
		}

		/// <summary>
		/// Gets/sets the amount of items that this reward refers to
		/// </summary>
		public int Amount
		{
			get
			{
				// A missing Amount element reads as 0.
				int x = Element.GetElementInt( "Amount", 0 );
				return x;
			}
			set
			{
				Element.SetElementValue( "Amount", value );
			}
		}

		/// <summary>
		/// Gets/sets a date that holds some reward, used mostly for gold reward, etc
		/// </summary>
		public DateTime? RewardDate
		{
			get
			{
				return Element.GetElementDateTime( "RewardDate" );
			}
			set
			{
				Element.SetElementValue( "RewardDate", value );
			}
		}

		/// <summary>
		/// Creates a new TeldedorAccountRewardEntry from existing XML.
		/// </summary>
		/// <param name="e"></param>
		public TeldedorAccountRewardEntry( XElement e )
			: base( e )
		{
		}

		/// <summary>
		/// Creates a new TeldedorAccountRewardEntry.
		/// </summary>
		public TeldedorAccountRewardEntry()
			: base( new XElement( "Reward" ) )
		{
		}
	}
}
