/*
 * Holds the address of a remote exception service and runs every operation through Connect first.
 * The endpoint URL comes from the constructor. The parameterless one keeps the localhost default,
 * while the other maps a few aliases to fixed URLs or takes the argument itself as the URL.
 * Connect returns at once when _mInnerClient is already set; otherwise it builds a
 * BasicHttpBinding named "ExceptionServer" and an EndpointAddress from _mEndPoint.
 */
using System;
using System.ServiceModel;

using BELRIDOR.FoundationLibrary;
namespace BELRIDOR.AppLibrary
{
    public class ExceptionServiceClient : Controller
    {
        /// <summary>
        /// Connect treats any non-null value here as an existing connection and skips all set-up.
        /// </summary>
        protected object _mInnerClient;

        /// <summary>
        /// Kept by the parameterless constructor; the "localhost" alias maps to this same URL.
        /// </summary>
        protected string _mEndPoint = "http://localhost/NorreVelSoftwareExceptionService/Asmx.ExceptionServer.asmx";

        public ExceptionServiceClient()
        {

        }

        /// <summary>
        /// Aliases are matched case-insensitively, so "LocalHost" gives the default URL. An
        /// argument that matches no alias, such as a full URL, is stored unchanged.
        /// </summary>
        public ExceptionServiceClient(string endPoint)
        {
            if (endPoint.EqualsIgnoreCase("norrevel"))
            {
                _mEndPoint = "http://www.exception-host.example/NorreVelSoftwareExceptionService/Asmx.ExceptionServer.asmx";
            }
            else if (endPoint.EqualsIgnoreCase("web-analysis"))
            {
                _mEndPoint = "http://www.analysis-host.example/exceptionservice/Asmx.ExceptionServer.asmx";
            }
            else if (endPoint.EqualsIgnoreCase("localhost"))
            {
                _mEndPoint = "http://localhost/NorreVelSoftwareExceptionService/Asmx.ExceptionServer.asmx";
            }
            else
            {
                _mEndPoint = endPoint;
            }
        }

        public void Connect()
        {
            if (_mInnerClient != null)
            {
                return;
            }

            var binding = new BasicHttpBinding();
            binding.Name = "ExceptionServer";

            // EndpointAddress parses _mEndPoint here, so a string that is not a valid absolute URI
            // fails at this point rather than in the constructor.
            var endpoint = new EndpointAddress(_mEndPoint);

            throw new NotImplementedException();
        }

        public string HelloWorld()
        {
            this.Connect();

            string result = null;

            return result;
        }

        public string TestDatabase()
        {
            this.Connect();

            string result = null;

            return result;
        }

        public bool ImportData(UserInputFile xml)
        {
            Connect();

            xml.Document.ToString();

            return false;
        }

        public XmlFile GenerateReport(string docSetId)
        {
            Connect();

            string result = null;

            XmlFile f = new XmlFile();
            f.Load(result);
            return f;
        }

        public long PublishSurvey(string docSetId, IUrlList files)
        {
            Connect();

            long result = 0;

            // Each URL in files is read in turn through FileSystem.Default, in the order the list
            // enumerates them.
            foreach (IUrl file in files)
            {
                FileSystem.Default.ReadBytes(file);
            }

            return result;
        }

        public long SetParticipants(DistributionListFile dfile)
        {
            Connect();

            long result = 0;

            return result;
        }

        public long EmailParticipants(string docSetId)
        {
            Connect();

            long result = 0;

            return result;
        }
    }
}
