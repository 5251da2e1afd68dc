// Stand-in for: the product's update and news server (www.vendor-one.example / www.vendor-two.example),
// which BELRIDOR.AppLibrary's Check for Updates (ExtensionMethods_Application.DownloadUpdateFile,
// CheckForUpdatesDialogPage) and the start page's news pods (StartPagePane) call:
//   /updates/CheckVersion.aspx?app=..&registryroot=..&version=..&productcode=..&checktime=..&personalcode=..
//       answers the <Update> XML that UpdateFile reads, computed from the version asked about and the
//       releases the server holds;
//   /updates/files/[personalcode/]NAME_VERSION.zip|msi   the release files the answer names;
//   /news/...                                            a XAML FlowDocument with the releases held,
//       Last-Modified the time of the newest (the start page downloads it again only when it is newer).
// Not the product's server. Its releases are the files NAME_VERSION.zip / NAME_VERSION.msi of a folder
// (public releases) and of its subfolders named by a personal code (the releases "Check for Personal
// Update" finds with that code). The product code asked about is not looked at: a folder holds one product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace BELRIDOR.Stubs.UpdateServer
{
	public class UpdateServerStandIn : BELRIDOR.Stubs.Servers.HttpStandIn
	{
		/// <summary>One release file the server holds.</summary>
		public class Release
		{
			public string Name { get; set; }
			public Version Version { get; set; }
			/// <summary>The file's path below /updates/files/ ("DocViewer_1.1.0.0.zip", "CODE/DocViewer_1.2.0.0.zip").</summary>
			public string RelativePath { get; set; }
			public string FullPath { get; set; }
			public DateTime Modified { get; set; }
			public bool IsMsi { get { return FullPath.EndsWith(".msi", StringComparison.OrdinalIgnoreCase); } }
		}

		/// <summary>The folder of the releases.</summary>
		public string Folder { get; private set; }

		public UpdateServerStandIn(string folder)
		{
			Folder = Path.GetFullPath(folder);
			Directory.CreateDirectory(Folder);
		}

		/// <summary>The server's address once started ("http://127.0.0.1:PORT").</summary>
		protected override string AddressBelow(string root)
		{
			return root.TrimEnd('/');
		}

		protected override void OnFailure(HttpListenerContext context, Exception ex)
		{
			Write(context.Response, 500, "text/plain", ex.Message);
		}

		/// <summary>The releases in the folder: the public ones, or those of a personal code.</summary>
		public List<Release> GetReleases(string personalCode)
		{
			string folder = string.IsNullOrEmpty(personalCode) ? Folder : Path.Combine(Folder, personalCode);
			var releases = new List<Release>();
			if (!Directory.Exists(folder) || Path.GetFullPath(folder) != folder)
				return releases;
			foreach (string file in Directory.GetFiles(folder))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				string name = Path.GetFileNameWithoutExtension(file);
				int underscore = name.LastIndexOf('_');
				Version version;
				if ((ext != ".zip" && ext != ".msi") || underscore <= 0 || !Version.TryParse(name.Substring(underscore + 1), out version))
					continue;
				releases.Add(new Release
				{
					Name = name.Substring(0, underscore),
					Version = version,
					RelativePath = (string.IsNullOrEmpty(personalCode) ? "" : personalCode + "/") + Path.GetFileName(file),
					FullPath = file,
					Modified = File.GetLastWriteTimeUtc(file),
				});
			}
			return releases;
		}

		/// <summary>
		/// The answer to a check: the newest release of the same major version newer than the one asked
		/// about (AvailableVersion, with its zip and msi), and the newest release of a higher major version,
		/// which the user has to buy (AvailableVersionForPurchase).
		/// </summary>
		public XDocument CheckVersion(string version, string personalCode, string fileRoot)
		{
			Version asked = Version.Parse(version);
			var releases = GetReleases(personalCode);
			var update = new XElement("Update");

			var newer = releases.Where(r => r.Version.Major == asked.Major && r.Version > asked).OrderByDescending(r => r.Version).ToList();
			if (newer.Count > 0)
			{
				Version available = newer[0].Version;
				update.Add(new XElement("AvailableVersion", available.ToString()));
				foreach (var r in newer.Where(r => r.Version == available))
					update.Add(new XElement(r.IsMsi ? "AvailableMsi" : "AvailableZip", fileRoot + r.RelativePath));
			}

			var major = releases.Where(r => r.Version.Major > asked.Major).OrderByDescending(r => r.Version).ThenBy(r => r.IsMsi).FirstOrDefault();
			if (major != null)
			{
				update.Add(new XElement("AvailableVersionForPurchase", major.Version.ToString()));
				update.Add(new XElement("AvailableVersionForPurchaseName", major.Name + " " + major.Version.Major));
				update.Add(new XElement("AvailableVersionForPurchaseLink", fileRoot + major.RelativePath));
			}
			return new XDocument(update);
		}

		/// <summary>The news: a FlowDocument naming the public releases, newest first.</summary>
		public string NewsDocument(out DateTime modified)
		{
			var releases = GetReleases(null).GroupBy(r => new { r.Name, r.Version }).Select(g => g.First()).OrderByDescending(r => r.Version).ToList();
			var text = new StringBuilder();
			text.Append("<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");
			if (releases.Count == 0)
				text.Append("<Paragraph>There is no release yet.</Paragraph>");
			foreach (var r in releases)
				text.AppendFormat("<Paragraph><Bold>{0} {1}</Bold> was released on {2:d MMMM yyyy}.</Paragraph>",
					SecurityElement.Escape(r.Name), r.Version, r.Modified);
			text.Append("</FlowDocument>");
			modified = releases.Count == 0 ? Directory.GetLastWriteTimeUtc(Folder) : releases.Max(r => r.Modified);
			return text.ToString();
		}

		protected override void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			string path = request.Url.AbsolutePath;
			string root = "http://" + request.Url.Authority;

			if (path.Equals("/updates/CheckVersion.aspx", StringComparison.OrdinalIgnoreCase))
			{
				var query = request.QueryString;
				XDocument answer = CheckVersion(query["version"], query["personalcode"], root + "/updates/files/");
				Write(context.Response, 200, "text/xml; charset=utf-8", answer.ToString());
				return;
			}

			if (path.StartsWith("/updates/files/", StringComparison.OrdinalIgnoreCase))
			{
				string relative = Uri.UnescapeDataString(path.Substring("/updates/files/".Length));
				int slash = relative.IndexOf('/');
				string code = slash < 0 ? null : relative.Substring(0, slash);
				var release = GetReleases(code).FirstOrDefault(r => r.RelativePath == relative);
				if (release != null)
				{
					Write(context.Response, 200, release.IsMsi ? "application/x-msi" : "application/zip", File.ReadAllBytes(release.FullPath), release.Modified);
					return;
				}
			}

			if (path.StartsWith("/news/", StringComparison.OrdinalIgnoreCase))
			{
				DateTime modified;
				string news = NewsDocument(out modified);
				Write(context.Response, 200, "application/xaml+xml; charset=utf-8", Encoding.UTF8.GetBytes(news), modified);
				return;
			}

			Write(context.Response, 404, "text/plain", "Not found: " + path);
		}
	}
}
