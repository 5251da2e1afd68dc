// Stand-in for: the product's "SubmissionService" ASMX web service (Asmx.SubmissionServer.asmx),
// which BELRIDOR.AppLibrary's SubmissionServiceClient calls to import users' answers to a doc set
// (UserInputFile), publish the doc set's files, set and e-mail its participants
// (DistributionListFile), report on the answers and tell whether a user has answered.
// Not the product's server: it keeps what it is sent in memory and answers from it. It sends no
// e-mail: EmailParticipants writes the messages to the standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace BELRIDOR.Stubs.Servers
{
	public class SubmissionServiceStandIn : SoapStandIn
	{
		public class DocSet
		{
			public string Id { get; set; }
			public string FriendlyName { get; set; }
			public string PublishedLink { get; set; }
			public List<XElement> Inputs = new List<XElement>();
			public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
			public List<KeyValuePair<string, string>> Participants = new List<KeyValuePair<string, string>>();	// e-mail, full name
		}

		readonly Dictionary<string, DocSet> _mDocSets = new Dictionary<string, DocSet>(StringComparer.OrdinalIgnoreCase);

		public override string ServicePath { get { return "ExampleSubmissionService/Asmx.SubmissionServer.asmx"; } }

		protected override XElement Answer(XElement op)
		{
			lock (_mDocSets)
			{
				switch (op.Name.LocalName)
				{
					case "HelloWorld":
						return Result(op, "Hello World");
					case "TestDatabase":
						return Result(op, TestDatabase());
					case "ImportData":
						return Result(op, ImportData(Parameter(op, "xml")));
					case "GenerateReport":
						return Result(op, GenerateReport(Parameter(op, "docSetId")));
					case "PublishFile":
						string data = Parameter(op, "bytes");
						return Result(op, PublishFile(Parameter(op, "docSetId"), Parameter(op, "name"),
							data == null ? new byte[0] : Convert.FromBase64String(data)));
					case "SetParticipants":
						return Result(op, SetParticipants(Parameter(op, "xml")));
					case "EmailParticipants":
						return Result(op, EmailParticipants(Parameter(op, "docSetId")));
					case "GetSubmitStatus":
						return Result(op, GetSubmitStatus(Parameter(op, "docSetId"), Parameter(op, "userId")));
				}
			}
			return null;
		}

		DocSet Acquire(string id)
		{
			if (string.IsNullOrEmpty(id)) throw new ArgumentException("No doc set id given.");
			DocSet d;
			if (!_mDocSets.TryGetValue(id, out d))
			{
				d = new DocSet { Id = id };
				_mDocSets[id] = d;
			}
			return d;
		}

		string TestDatabase()
		{
			return string.Format(CultureInfo.InvariantCulture, "Database OK: {0} doc sets, {1} inputs, {2} files, {3} participants",
				_mDocSets.Count,
				_mDocSets.Values.Sum(d => d.Inputs.Count),
				_mDocSets.Values.Sum(d => d.Files.Count),
				_mDocSets.Values.Sum(d => d.Participants.Count));
		}

		/// <summary>Keeps a user's answers (a UserInput document) under its doc set.</summary>
		bool ImportData(string xml)
		{
			XElement root;
			try { root = XElement.Parse(xml ?? ""); }
			catch (System.Xml.XmlException) { return false; }
			string id = (string)root.Attribute("DocSetId");
			if (root.Name.LocalName != "UserInput" || string.IsNullOrEmpty(id)) return false;
			DocSet d = Acquire(id);
			if ((string)root.Attribute("DocSetFriendlyName") != null) d.FriendlyName = (string)root.Attribute("DocSetFriendlyName");
			d.Inputs.Add(root);
			return true;
		}

		/// <summary>
		/// The report on a doc set's answers: for each question, how many inputs answered it
		/// and how often each answer (or checked item) was given.
		/// </summary>
		string GenerateReport(string docSetId)
		{
			DocSet d = Acquire(docSetId);
			var report = new XElement("Report",
				new XAttribute("DocSetId", d.Id),
				new XAttribute("DocSetFriendlyName", d.FriendlyName ?? ""),
				new XAttribute("Inputs", d.Inputs.Count),
				new XAttribute("Participants", d.Participants.Count),
				new XAttribute("Generated", DateTime.Now.ToString("o", CultureInfo.InvariantCulture)));
			var questions = d.Inputs.SelectMany(i => i.Elements("Question"))
				.GroupBy(q => (string)q.Attribute("Name") ?? "")
				.OrderBy(g => g.Min(q => (int?)q.Attribute("Index") ?? 0));
			foreach (var question in questions)
			{
				var answers = question.SelectMany(q => q.Elements("Value"))
					.SelectMany(v => v.Elements("Item").Any() ? v.Elements("Item").Select(i => i.Value) : new[] { v.Value })
					.Where(a => a.Length > 0)
					.GroupBy(a => a)
					.OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal);
				var qe = new XElement("Question", new XAttribute("Name", question.Key), new XAttribute("Responses", question.Count()));
				foreach (var answer in answers)
					qe.Add(new XElement("Answer", new XAttribute("Count", answer.Count()), answer.Key));
				report.Add(qe);
			}
			return report.ToString();
		}

		/// <summary>Keeps a published file of a doc set; answers the bytes stored.</summary>
		long PublishFile(string docSetId, string name, byte[] bytes)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("No file name given.");
			Acquire(docSetId).Files[name] = bytes;
			return bytes.LongLength;
		}

		/// <summary>Sets a doc set's participants from a DistributionList document; answers their count.</summary>
		long SetParticipants(string xml)
		{
			XElement root = XElement.Parse(xml ?? "");
			if (root.Name.LocalName != "DistributionList") throw new ArgumentException("Not a distribution list.");
			DocSet d = Acquire((string)root.Attribute("DocSetId"));
			if ((string)root.Attribute("DocSetFriendlyName") != null) d.FriendlyName = (string)root.Attribute("DocSetFriendlyName");
			if ((string)root.Attribute("DocSetPublishedLink") != null) d.PublishedLink = (string)root.Attribute("DocSetPublishedLink");
			d.Participants.Clear();
			foreach (var entry in root.Elements("Entry"))
			{
				string email = (string)entry.Attribute("EMail");
				if (string.IsNullOrEmpty(email)) continue;
				d.Participants.Add(new KeyValuePair<string, string>(email, (string)entry.Element("FullName")));
			}
			return d.Participants.Count;
		}

		/// <summary>Writes the invitation of each participant of a doc set to the standard output; answers how many.</summary>
		long EmailParticipants(string docSetId)
		{
			DocSet d = Acquire(docSetId);
			foreach (var p in d.Participants)
			{
				Console.WriteLine("To: {0}\nSubject: {1}\n\nDear {2},\n\nplease answer {1}: {3}\n", p.Key, d.FriendlyName ?? d.Id, p.Value ?? p.Key, d.PublishedLink ?? d.Id);
			}
			return d.Participants.Count;
		}

		/// <summary>How many inputs of a doc set came from a user (0: the user has not submitted).</summary>
		int GetSubmitStatus(string docSetId, string userId)
		{
			DocSet d = Acquire(docSetId);
			return d.Inputs.Count(i => string.Equals((string)i.Attribute("UserGuid"), userId, StringComparison.OrdinalIgnoreCase));
		}
	}
}
