/*
 * Holds settings for the whole application as static members: product and company details, release
 * and environment flags, license state, and an identifier for the current user and machine. The
 * static constructor sets defaults, then applies branding. ApplyBranding rewrites the company
 * fields from Branding.Company, so it must run again after Branding changes. ProgramLongTitle and
 * ProgramFileSystemFolder fall back to other members until they are set. The identifier is
 * computed on first read and cached. SlowDown pauses the calling thread only while
 * IsSlowDownThreadsEnabled is true.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace BELRIDOR.FoundationLibrary
{
    public abstract class GlobalVariables
    {
        /// <summary>
        /// A public field rather than a property; the static constructor starts it at Invalid, and
        /// IsInTrialMode reads it on every call.
        /// </summary>
        public static LicenseKeyStatus LicenseKeyStatus;

        public static string RegistryRoot { get; set; }
        public static string RegistryVersion { get; set; }
        public static string ProgramTitle { get; set; }
        public static string ProgramShortTitle { get; set; }
        public static string ProgramVersion { get; set; }
        public static string ProgramWebSiteAddress { get; set; }
        public static string Company { get; set; }
        public static string CompanyShort { get; set; }
        public static string CompanyWebSite { get; set; }
        public static string CompanyTechSupportEmail { get; set; }
        public static string CompanyErrorReportEmail { get; set; }
        public static ReleaseStatus ReleaseStatus { get; set; }
        public static DateTime ReleaseDate { get; set; }
        public static DateTime? ExpirationDate { get; set; }
        public static EnvironmentType EnvironmentType { get; set; }
        public static ApplicationType ApplicationType { get; set; }
        public static System.Reflection.Assembly ApplicationAssembly { get; set;}

        public static string ApplicationDownloadLink { get; set; }
        public static bool IsInDebugMode { get; set; }
        public static bool IsSlowDownThreadsEnabled { get; set; }

        /// <summary>
        /// Null means "not set", which makes the matching public getter return its fallback value.
        /// </summary>
        private static string _mProgramLongTitle;
        private static string _mProgramFileSystemFolder;

        /// <summary>
        /// Until a value is assigned, this returns whatever ProgramTitle holds at the time of the
        /// read. Assigning null restores that fallback.
        /// </summary>
        public static string ProgramLongTitle
        {
            get { return _mProgramLongTitle == null ?
                ProgramTitle :
                _mProgramLongTitle; }

            set { _mProgramLongTitle = value; }
        }

        /// <summary>
        /// Falls back to RegistryRoot, so until it is set it follows whichever branding was applied
        /// last.
        /// </summary>
        public static string ProgramFileSystemFolder
        {
            get { return _mProgramFileSystemFolder == null ?
                RegistryRoot :
                _mProgramFileSystemFolder; }
            set { _mProgramFileSystemFolder = value; }
        }

        /// <summary>
        /// Stays null until UniqueUserAndMachineId is first read, because that getter fills it in
        /// as a side effect.
        /// </summary>
        public static string UniqueUserAndMachineIdSource { get; set; }
        

        /// <summary>
        /// Cache for UniqueUserAndMachineId; once it is non-null, the interfaces are never
        /// enumerated again.
        /// </summary>
        private static string _mUniqueUserAndMachineId { get; set; }

        /// <summary>
        /// Builds newline-separated text from the user name, the machine name and the Id of each
        /// Ethernet adapter, keeps that text in UniqueUserAndMachineIdSource, and returns its
        /// string hash in hexadecimal.
        /// </summary>
        public static string UniqueUserAndMachineId
        {
            get
            {
                if (_mUniqueUserAndMachineId != null)
                {
                    return _mUniqueUserAndMachineId;
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Environment.UserName);
                sb.AppendLine(Environment.MachineName);

                // Sorting by Id makes the text independent of the order in which the system lists
                // adapters. Adapters of any other type add nothing.
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces().OrderBy<NetworkInterface, string>(p => p.Id))
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        sb.AppendLine(ni.Id);
                    }
                }

                UniqueUserAndMachineIdSource = sb.ToString();
                // Format "x" writes the int as lowercase hex: a hash of 255 gives "ff", and a
                // negative hash such as -1 gives its 32-bit two's-complement form "ffffffff".
                _mUniqueUserAndMachineId = UniqueUserAndMachineIdSource.GetHashCode().ToString("x");
                return _mUniqueUserAndMachineId;
            }
        }

        public static bool IsInTrialMode
        {
            get { return LicenseKeyStatus == LicenseKeyStatus.InTrial; }
        }

        /// <summary>
        /// True only when both the user name and the domain name equal fixed values; string ==
        /// compares ordinally, so case must match exactly.
        /// </summary>
        public static bool IsCompanyUser
        {
            get { return Environment.UserName == "DevUser" && Environment.UserDomainName == "DEV-LAPTOP"; }
        }

        /// <summary>
        /// Initializes the <see cref="GlobalVariables"/> class.
        /// </summary>
        static GlobalVariables()
        {
            // Runs once, before the first use of any static member. ApplyBranding here uses
            // whatever Branding.Company holds at that moment.
            EnvironmentType = EnvironmentType.Production;
            RegistryVersion = "";
            ApplyBranding();
            LicenseKeyStatus = LicenseKeyStatus.Invalid;
            ReleaseDate = new DateTime(2010, 6, 14);
        }

        /// <summary>
        /// Stores both values in Branding before reapplying, so later calls to the parameterless
        /// overload keep this choice.
        /// </summary>
        public static void ApplyBranding(Manufacturer man, Brand branding)
        {
            Branding.Company = man;
            Branding.Name = branding;
            ApplyBranding();
        }

        /// <summary>
        /// Each branch reassigns the same seven fields and leaves program titles, versions and
        /// dates untouched. ProgramWebSiteAddress is built from CompanyWebSite, so it must be
        /// assigned after it.
        /// </summary>
        public static void ApplyBranding()
        {
            switch (Branding.Company)
            {
                // Taken for any manufacturer value without its own case below.
                default:

                    RegistryRoot = "NorreVel";
                    CompanyShort = "NorreVel";
                    Company = CompanyShort + " Software";
                    CompanyWebSite = "www.NorreVelSoftware.example";
                    CompanyTechSupportEmail = "support@norrevelsoftware.example";
                    CompanyErrorReportEmail = "errorreports@norrevelsoftware.example";
                    ProgramWebSiteAddress = "http:\\\\{0}".Fmt(CompanyWebSite);

                    break;

                case Manufacturer.JallatoMedia:

                    RegistryRoot = "JallatoMedia";
                    CompanyShort = "Jallato Media";
                    Company = CompanyShort;
                    CompanyWebSite = "www.JallatoMedia.example";
                    CompanyTechSupportEmail = "support@norrevelsoftware.example";
                    CompanyErrorReportEmail = "support@norrevelsoftware.example";
                    ProgramWebSiteAddress = "http:\\\\{0}".Fmt(CompanyWebSite);

                    break;

                case Manufacturer.WebAnalysis:

                    RegistryRoot = "Web-Analysis.net";
                    CompanyShort = "Metrics-Vendor.example";
                    Company = CompanyShort;
                    CompanyWebSite = "www.metrics-vendor.example";
                    CompanyTechSupportEmail = "support@metrics-vendor.example";
                    CompanyErrorReportEmail = "support@metrics-vendor.example";
                    ProgramWebSiteAddress = "http:\\\\{0}".Fmt(CompanyWebSite);

                    break;
            }            
        }

        /// <summary>
        /// Blocks the calling thread for one second when enabled, and returns at once otherwise.
        /// </summary>
        public static void SlowDown()
        {
            if (IsSlowDownThreadsEnabled)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        public static void SlowDown(int seconds)
        {
            if (IsSlowDownThreadsEnabled)
            {
                // Seconds become milliseconds, for example 3 gives 3000; 0 gives Sleep(0), which
                // only yields the rest of the time slice.
                System.Threading.Thread.Sleep(seconds * 1000);
            }
        }
    }
}
