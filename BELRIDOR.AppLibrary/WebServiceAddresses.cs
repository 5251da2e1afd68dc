using System;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The addresses of the servers the web service clients call. Each default is the address the
	/// client was written for; an environment variable of the same name (BELRIDOR_...) or setting the
	/// property points the client at another server (for example a stand-in on this machine).
	/// </summary>
	public static class WebServiceAddresses
	{
		/// <summary>The exception server (BasicService) that bug and exception reports are uploaded to.</summary>
		public static string ExceptionServer = Setting("BELRIDOR_EXCEPTION_SERVER", "http://reports.example/basicservice/Asmx.BasicService.asmx");

		/// <summary>The BasicService that a help system's user input is submitted to.</summary>
		public static string DocInputServer = Setting("BELRIDOR_DOCINPUT_SERVER", "http://www.submissions.example/basicservice/Asmx.BasicService.asmx");

		/// <summary>
		/// The update and news server (http://host:port) that takes the place of the server named in the
		/// Check for Updates address (CustomApplication.CheckForUpdatesUrl) and the start page's news
		/// addresses. None, the default, keeps the server each of them names (www.vendor-one.example, ...).
		/// </summary>
		public static string UpdateServer = Setting("BELRIDOR_UPDATE_SERVER", null);

		/// <summary>An update or news address, on UpdateServer when that is set.</summary>
		public static string OnUpdateServer(string address)
		{
			if (string.IsNullOrEmpty(UpdateServer))
				return address;
			// Only the path and query of address are kept; scheme, host and port come from
			// UpdateServer. The trailing slash is trimmed because PathAndQuery always starts with
			// one, so the two never double up. Example: server "host:8080/" and path "/news?id=1"
			// give "host:8080/news?id=1". address must be absolute, or the Uri constructor throws.
			return UpdateServer.TrimEnd('/') + new Uri(address).PathAndQuery;
		}

		static string Setting(string name, string defaultAddress)
		{
			string value = Environment.GetEnvironmentVariable(name);
			// An empty variable counts as unset, so the default address is used.
			return string.IsNullOrEmpty(value) ? defaultAddress : value;
		}
	}
}
