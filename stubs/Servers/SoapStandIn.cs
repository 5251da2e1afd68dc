// Stand-in for: the HTTP and SOAP 1.1 side of the product's ASMX web services (the BasicService
// and the SubmissionService that BELRIDOR.AppLibrary's generated WCF clients call with a
// BasicHttpBinding). Not the product's code: a small server for tests and runs on this machine.
// It takes a SOAP 1.1 envelope, hands the operation element of its body to the service, and
// answers with the service's response element in a SOAP envelope (or a SOAP fault).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace BELRIDOR.Stubs.Servers
{
	public abstract class SoapStandIn : HttpStandIn
	{
		public static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		/// <summary>The path of the service below the host, as in the address the client names.</summary>
		public abstract string ServicePath { get; }

		/// <summary>How many SOAP calls were answered.</summary>
		public int CallCount { get; private set; }

		protected override string AddressBelow(string root)
		{
			return root + ServicePath.TrimStart('/');
		}

		protected override void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			if (request.HttpMethod != "POST")
			{
				Write(context.Response, 405, "text/plain", "This stand-in answers SOAP 1.1 POSTs only.");
				return;
			}

			XDocument envelope;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				envelope = XDocument.Parse(reader.ReadToEnd());

			XElement body = envelope.Root.Element(SoapNs + "Body");
			XElement operation = body == null ? null : FirstElement(body);
			if (operation == null)
			{
				WriteFault(context.Response, "soap:Client", "The SOAP body holds no operation.");
				return;
			}

			XElement answer;
			try
			{
				answer = Answer(operation);
			}
			catch (Exception ex)
			{
				WriteFault(context.Response, "soap:Server", ex.Message);
				return;
			}
			if (answer == null)
			{
				WriteFault(context.Response, "soap:Client", "Unknown operation " + operation.Name.LocalName + ".");
				return;
			}

			lock (this) CallCount++;
			var reply = new XDocument(new XElement(SoapNs + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", SoapNs.NamespaceName),
				new XElement(SoapNs + "Body", answer)));
			Write(context.Response, 200, "text/xml; charset=utf-8", reply.ToString(SaveOptions.DisableFormatting));
		}

		static XElement FirstElement(XElement parent)
		{
			foreach (var e in parent.Elements()) return e;
			return null;
		}

		void WriteFault(HttpListenerResponse response, string code, string message)
		{
			var fault = new XDocument(new XElement(SoapNs + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", SoapNs.NamespaceName),
				new XElement(SoapNs + "Body",
					new XElement(SoapNs + "Fault",
						new XElement("faultcode", code),
						new XElement("faultstring", message)))));
			Write(response, 500, "text/xml; charset=utf-8", fault.ToString(SaveOptions.DisableFormatting));
		}

		protected static void Write(HttpListenerResponse response, int status, string contentType, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.OutputStream.Close();
		}

		/// <summary>
		/// Answers one operation: gets the operation element of the request body (for example
		/// &lt;SubmitErrorReport xmlns="..."&gt;) and returns the response element
		/// (&lt;SubmitErrorReportResponse&gt;), or null for an operation the service does not have.
		/// </summary>
		protected abstract XElement Answer(XElement operation);

		/// <summary>The text of a parameter element of the operation (null when absent).</summary>
		protected static string Parameter(XElement operation, string name)
		{
			XElement e = operation.Element(operation.Name.Namespace + name);
			return e == null ? null : e.Value;
		}

		/// <summary>The response element of an operation holding its one result.</summary>
		protected static XElement Result(XElement operation, object value)
		{
			XNamespace ns = operation.Name.Namespace;
			string op = operation.Name.LocalName;
			var response = new XElement(ns + (op + "Response"));
			if (value != null)
			{
				string text = value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				response.Add(new XElement(ns + (op + "Result"), text));
			}
			return response;
		}
	}
}
