/*
 * Wraps a SOAP submission service client so callers can check the service, import data, fetch
 * reports, publish files and manage participants. The constructor picks the endpoint address,
 * either from a short alias or from the string passed in. Every public call first runs Connect,
 * which builds the inner client once over a basic HTTP binding and then reuses it. Report text
 * from the service is loaded into an XmlFile, and the other results are passed back as returned.
 */
using System.Windows;
using System.Windows.Controls;


using System.ServiceModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class SubmissionServiceClient : Controller
	{
		protected BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoapClient _mInnerClient;
		protected string _mEndPoint = "http://localhost/ExampleSubmissionService/Asmx.SubmissionServer.asmx";

		public SubmissionServiceClient()
		{
		}

		public SubmissionServiceClient(string endPoint)
		{
			// Alias matching ignores case; any string that matches no alias is used unchanged as
			// the endpoint address.
			if (endPoint.EqualsIgnoreCase("norrevel"))
			{
                _mEndPoint = "http://www.vendor-one.example/ExampleSubmissionService/Asmx.SubmissionServer.asmx";
			}
			else if (endPoint.EqualsIgnoreCase("web-analysis") || endPoint.EqualsIgnoreCase("web-analysis.net"))
			{
                _mEndPoint = "http://www.vendor-two.example/submissionservice/Asmx.SubmissionServer.asmx";
			}
			else if (endPoint.EqualsIgnoreCase("localhost"))
			{
				_mEndPoint = "http://localhost/ExampleSubmissionService/Asmx.SubmissionServer.asmx";
			}
			else
			{
				_mEndPoint = endPoint;
			}
		}

		public void Connect()
		{
			// The client is built only on the first call, so the endpoint is fixed from then on;
			// changing _mEndPoint later has no effect.
			if (_mInnerClient != null)
			{
				return;
			}

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "SubmissionServer";
            EndpointAddress endpoint = new EndpointAddress(_mEndPoint);
            _mInnerClient = new BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoapClient(binding, endpoint);
		}

		public string HelloWorld()
		{
			Connect();
			string instructions=_mInnerClient.HelloWorld();
			return instructions;
		}

		public string TestDatabase()
		{
			Connect();
			string instructions = _mInnerClient.TestDatabase();
			return instructions;
		}

		public bool ImportData (UserInputFile xml)
		{
			Connect();
			string body = xml.Document.ToString();
			bool results = _mInnerClient.ImportData(body);
			return results;
		}

		public XmlFile GenerateReport (string docSetId)
		{
			Connect();
			string text = _mInnerClient.GenerateReport(docSetId);
			XmlFile file = new XmlFile();
			file.Load(text);
			return file;
		}

		public long PublishSurvey (string docSetId, IUrlList files)
		{
			Connect();
			long result = 0;
			// Each file is read whole into memory and sent on its own. The sum of the service's
			// per-file results is returned, so an empty list gives 0 and results of 3 and 4 give
			// 7.
			foreach (IUrl url in files)
			{
				byte[] data = FileSystem.Default.ReadBytes(url);
				result += _mInnerClient.PublishFile(docSetId, url.Name, data);
			}
			return result;
		}

		public long SetParticipants(DistributionListFile dfile)
		{
			Connect();
			long result = 0;
			result += _mInnerClient.SetParticipants(dfile.SaveToString());
			return result;
		}

		public long EmailParticipants(string docSetId)
		{
			Connect();
			long result = 0;
			result += _mInnerClient.EmailParticipants(docSetId);
			return result;
		}
	}
}
