/*
 * Wraps a license-key string and its verification status. The constructor checks the key and its
 * date against a key file loaded from a manifest resource. Create generates a key from a different
 * key file, then passes it through the same constructor, so new keys are verified like any others.
 */
using System;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	public class TeldedorCash
	{
		// http://stackoverflow.com/questions/462130/how-can-i-store-a-license-key-safely-with-my-cd
		
		public static string TimeName = "TELDEDOR-Time".Trademark();

		/// <summary>
		/// The key's UserCount serves as the day count, and it reads 0 unless the status is Valid.
		/// </summary>
		public int DayCount
		{
			get
			{
				if (this.KeyStatus == LicenseKeyStatus.Valid)
					return this.Key.UserCount;
				else
					return 0;
			}
		}

		/// <summary>
		/// Not gated by KeyStatus, so an invalid key still reports its end date.
		/// </summary>
		public DateTime? ExpirationDate
		{
			get
			{
				return this.Key.EndDate;
			}
		}

		public String Source
		{
			get
			{
				return this.Key.Source;
			}
		}

		LicenseKey Key { get; set; }
		LicenseKeyStatus KeyStatus { get; set; }

		public TeldedorCash(string key)
		{
			LicenseKeyFile cashFile = new LicenseKeyFile();
			cashFile.Load(new Url("manifest:BELRIDOR.WebAnalyticsLibrary/TeldedorAccount/TeldedorCash.bsskey"));

			Key = new LicenseKey(key);
			KeyStatus = cashFile.VerifyKeyAndDate(Key);
		}

		/// <summary>
		/// The generated key is verified again by the constructor before it is returned.
		/// </summary>
		public static TeldedorCash Create(int days, String username)
		{
			// Generate a cash key
			LicenseKeyFile cashFile = new LicenseKeyFile();
			cashFile.Load(new Url("manifest:BELRIDOR.WebAnalyticsServerOnlyLibrary/TeldedorCash/TeldedorCash.bsskey"));

			String key = cashFile.GenerateKey(days, username, null);
			return new TeldedorCash(key);
		}

		public override String ToString()
		{
			return this.Key.Source;
		}
	}
}
