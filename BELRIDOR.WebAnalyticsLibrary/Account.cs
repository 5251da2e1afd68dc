/*
 * Holds one account's login token, user name, internal XML user data and an observable list of
 * entries. Read copies another account's values into this instance, and the copy constructor
 * relies on it.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class Account
	{
		public string LoginToken { get; set; }

		public string UserName { get; set; }

        internal XDocument UserData { get; set; }

		ObservableCollection<AccountEntry> _mUserEntries = new ObservableCollection<AccountEntry>();
		public ObservableCollection<AccountEntry> UserEntries
		{
			get
			{
				return _mUserEntries;
			}
		}

		public Account()
		{
		}

		public Account(Account src)
			: this()
		{
			Read(src);
		}

		/// <summary>
		/// The entry list is cleared and refilled in place rather than replaced, so anything bound
		/// to UserEntries keeps the same collection. The entries added are the source's own
		/// objects, and UserData shares the source's XDocument reference.
		/// </summary>
		public void Read(Account src)
		{
			this.LoginToken = src.LoginToken;
			this.UserName = src.UserName;
			this.UserData = src.UserData;

			_mUserEntries.Clear();
			src.UserEntries.ToList().ForEach((p) =>
			{
				_mUserEntries.Add(p);
			});
		}

		/// <summary>
		/// Shows the user name followed by the token formatted by Paren.
		/// </summary>
		public override string ToString()
		{
			return "{0} {1}".Fmt(UserName, LoginToken.Paren());
		}
	}
	

}
