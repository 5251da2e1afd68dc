/*
 * Provides a base for command-line programs. Run(string[]) fills global settings from Title,
 * builds the standard folder and registry locations, stores the arguments and handles help, then
 * calls the overridable Run() whose return becomes the exit code. The argument helpers scan the
 * stored array for a "-name" token and read the token or tokens after it. Log output always goes
 * to the console, while Trace output goes there only when Verbose is set. An exception thrown from
 * Run() is reported through ExecContext and turns into a result of -1.
 */
using System;
using System.Linq;
using System.Diagnostics; 
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ConsoleLibrary
{
    public class ConsoleApplication : Controller
    {
        /// <summary>
        /// Holds the array passed to Run(string[]) and stays null until then, so every argument
        /// helper must run after that point.
        /// </summary>
        string[] _mArguments;
        FileSystem _mFileSystem = new FileSystem();

        public ConsoleApplication() : base()
        {
            // Hands the controller's execution context to the file system object so both work in
            // the same context.
            _mFileSystem.ExecContext = ExecContext;
        }

        protected virtual void Log(string format, params object[] args)
        {
            // With no format arguments the text is written as-is, so braces in it never reach
            // String.Format.
            if (args == null || args.Length == 0)
            {
                Console.Write(format);
                return; 
            }
            var msg = String.Format(format, args);
            Console.Write(msg);
        }

        protected virtual void LogLine(string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                Console.WriteLine(format);
                return; 
            }
            var msg = String.Format(format, args);
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Always throws; with arguments the message is formatted first, otherwise the text is used
        /// unchanged.
        /// </summary>
        protected virtual void RaiseException(string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                throw new Exception(format); 
            }
            var msg = String.Format(format, args);
            throw new Exception(msg); 
        }

        protected virtual void ReportException(string msg)
        {
            // Every report from either overload ends here and goes to ExecContext.LogException
            // with an "Exception: " prefix.
            ExecContext.LogException("Exception: {0}", msg);
        }

        protected virtual void ReportException(string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                // Passes the text on unformatted, so a message containing braces is not treated as
                // a format string.
                ReportException(format);
                return;
            }
            var msg = String.Format(format, args);
            ReportException(msg);
        }

        
        protected virtual void Trace(string format, params object[] args)
        {
            // Output is dropped unless Verbose is set, which Run(string[]) does from -verbose
            // before calling Run().
            if (!this.Verbose)
                return; 
            if (args == null || args.Length == 0)
            {
                Console.Write(format);
                return;
            }
            var msg = format.Fmt(args); 
            Console.Write(msg);
        }

        protected virtual void TraceLine(string format, params object[] args)
        {
            if (!this.Verbose)
                return;
            if (args == null || args.Length == 0)
            {
                Console.WriteLine(format);
                return;
            }
            var msg = format.Fmt(args);
            Console.WriteLine(msg);
        }

        protected virtual void CheckStringArgument(string name)
        {
            // A null default means an absent flag and an empty value are both reported as missing.
            var val = GetStringArgument(name, null);
            if (string.IsNullOrEmpty(val))
            {
                throw new Exception("Missing command line argument: " + name);
            }
        }

        protected virtual IUrl GetAbsoluteUrlArgument(string name)
        {
            string arg = GetStringArgument(name, null);
            // An absent flag gives null; a given value is made absolute through
            // FileSystem.MakeAbsoluteLocalPath.
            if (arg.IsNull())
                return null;
            IUrl u = new Url(arg);
            u = FileSystem.MakeAbsoluteLocalPath(u);
            return u;
        }

        protected virtual bool GetBoolArgument(string name, bool defValue)
        {
            var arg = "-" + name;
            for (int i = 0; i < this.Arguments.Length; i++)
            {
                string a = this.Arguments[i];
                if (arg == a)
                {
                    // A flag given as the final token counts as true, e.g. "-pause" alone turns
                    // pausing on.
                    if (i == Arguments.Length - 1)
                        return true;
                    string a2 = Arguments[i + 1].ToLower();
                    // The next token is lower-cased, so "No", "FALSE" and "0" all give false; any
                    // other following token, even another flag, gives true.
                    if (a2 == "no" || a2 == "false" || a2 == "0")
                        return false;
                    if (a2 == "1")
                        return true;
                    if (a2 == "yes" || a2 == "true")
                        return true;
                    return true;
                }
            }
            return defValue;
        }

        protected virtual double GetDoubleArgument(string name, double defValue)
        {
            var arg = "-" + name;
            // The loop stops one short because a value must follow the flag, so "-name" as the
            // final token falls through to defValue.
            for (int i = 0; i < this.Arguments.Length-1; i++) //notice -1
            {
                string a = this.Arguments[i];
                if (arg == a)
                {
                    string a2 = Arguments[i + 1];
                    // Parse throws on text that is not a number; inside Run() that surfaces as a
                    // reported exception and exit code -1.
                    return Double.Parse(a2);
                }
            }
            return defValue;
        }

        protected virtual int GetIntArgument(string name, int defValue)
        {
            var arg = "-" + name;
            for (int i = 0; i < this.Arguments.Length-1; i++) //notice -1
            {
                string a = this.Arguments[i];
                if (arg == a)
                {
                    string a2 = Arguments[i + 1];
                    return Int32.Parse(a2);
                }
            }
            return defValue;
        }

        protected virtual string GetStringArgument(string name, string defValue)
        {
            var arg = "-" + name;
            // The first matching flag wins, e.g. "-out a -out b" returns "a".
            for (int i = 0; i < this.Arguments.Length-1; i++) //notice -1
            {
                string a = this.Arguments[i];
                if (arg == a)
                {
                    return Arguments[i + 1];
                }
            }
            return defValue;
        }

        protected virtual StringList GetStringListArgument(string name, StringList defValue)
        {
            var arg = "-" + name;
            for (int i = 0; i < this.Arguments.Length-1; i++) //notice -1
            {
                string val = this.Arguments[i];
                if (arg == val)
                {
                    // Length - i is an upper bound on the values that can follow the flag.
                    var res = new StringList(this.Arguments.Length - i);
                    for (int k = i + 1; k < this.Arguments.Length; k++)
                    {
                        // Collection stops at the next token starting with "-", e.g. "-files a b
                        // -v" gives [a, b].
                        if (Arguments[k].StartsWith("-"))
                        {
                            break; 
                        }
                        res.Add(Arguments[k]); 
                    }
                    // A flag with no values after it is skipped and the search goes on to later
                    // occurrences before falling back to defValue.
                    if (res.Count > 0)
                        return res; 
                }
            }
            return defValue;
        }
        
        protected void TraceArguments()
        {
            for (int i = 0; i < Arguments.Length; i++)
            {
                var val = Arguments[i];
                // Goes through TraceLine, so nothing is printed unless Verbose is on.
                TraceLine("command line arg {0} = {1}", i, val);
            }
        }

        protected virtual void ShowHelp()
        {
            Console.WriteLine("There is no help available for this utility.");
        }

         public bool Verbose { get; set; }
        
        /// <summary>
        /// When true, an empty argument array shows help and Run(string[]) returns 0 without
        /// calling Run().
        /// </summary>
        bool ShowHelpOnZeroArguments { get; set; }

        public string[] Arguments
        {
            get
            {
                return _mArguments; 
            }
        }

        public FileSystem FileSystem
        {
            get
            {
                return _mFileSystem;
            }
        }

        #region public Properties
        /// <summary>
        /// This will be the programs section in the registry
        /// </summary>
        public virtual string Title
        {
            get
            {
                // Used by Initialize as the registry root and short title, and through those by
                // Run(string[]) for folder and registry names.
                return "Generic";
            }
        }
        #endregion

        #region public methods
       
        public virtual void Initialize()
        {
            // Must run before the path setup in Run(string[]), which reads RegistryRoot and
            // Company.
            GlobalVariables.RegistryRoot = Title;
            GlobalVariables.ProgramShortTitle = Title;
            GlobalVariables.ProgramVersion = "1";
            // With the default Title and version this gives CompanyShort followed by " Generic
            // V1".
            GlobalVariables.ProgramTitle = GlobalVariables.CompanyShort + " " + GlobalVariables.ProgramShortTitle + " V" + GlobalVariables.ProgramVersion;
            GlobalVariables.ReleaseStatus = ReleaseStatus.Debug;
        }

        protected virtual void PauseAtEnd()
        {
            const bool defPause = false; 
            // Pausing stays off unless -pause is given, so unattended runs do not wait for a key.
            bool pause = GetBoolArgument("pause", defPause);
            if (pause)
            {
                Console.Write("PRESS ANY KEY TO CONTINUE!"); 
                Console.ReadKey(true);
            }
        }

        #region for mains from command line
        /// <summary>
        /// Overridden by subclasses to do the work; its return value becomes the exit code of
        /// Run(string[]).
        /// </summary>
        protected virtual int Run()
        {
            return 0; 
        }

        public int Run(string[] args)
        {
            // Initialize is called first so Title-based globals exist before any paths are built
            // from them.
            Initialize();
            //Setup some Environment Information
            var modFolder = System.AppDomain.CurrentDomain.BaseDirectory;
            var exeName = System.AppDomain.CurrentDomain.SetupInformation.ApplicationName;
            if (exeName == null)
                exeName = System.AppDomain.CurrentDomain.FriendlyName;
            Url.StartupPath = new Url(modFolder);
            Url.ExecutablePath = Url.StartupPath.AddFile(exeName).ToUrl();
            // Per-user application data goes under Company and then RegistryRoot; the common data
            // path below uses the same layout.
            Url u = new Url(Environment.SpecialFolder.ApplicationData);
            u.AppendFolder(GlobalVariables.Company);
            u.AppendFolder(GlobalVariables.RegistryRoot);
            Url.UserApplicationDataPath = u;
            Url u2 = new Url(Environment.SpecialFolder.Personal);
            Url.UserDocumentsPath = u2;
            Url u3 = new Url(Environment.SpecialFolder.CommonApplicationData);
            u3.AppendFolder(GlobalVariables.Company);
            u3.AppendFolder(GlobalVariables.RegistryRoot);
            Url.CommonApplicationDataPath = u3;
            // The company temp folder and the application temp folder under it are both derived
            // from the user temp path.
            IUrl user3 = Url.UserTempPath.AddFolder(GlobalVariables.Company);
            Url.CompanyTempPath = user3;
            IUrl user4 = Url.UserTempPath.AddFolder(GlobalVariables.Company).AddFolder(GlobalVariables.RegistryRoot);
            Url.ApplicationTempPath = user4;
            // Builds the registry key CurrentUser/Software/Company/RegistryRoot for the shared
            // registry.
            var path = new SyncPath();
            path.Add("CurrentUser");
            path.Add("Software");
            path.Add(GlobalVariables.Company);
            path.Add(GlobalVariables.RegistryRoot);
            Registry.Shared = new Registry(RegistryMode.System, path);

            // Arguments are stored only after the environment setup, so nothing above may read
            // them.
            _mArguments = args;

            if (args.Length == 0 && this.ShowHelpOnZeroArguments)
            {
                ShowHelp();
                return 0;
            }

            // A help check returns 0 before Run() is called, so -help never triggers the work.
            bool help = GetBoolArgument("help", false);
            if (help)
            {
                ShowHelp();
                return 0;
            }

            int result = 0;
            try
            {
                // The current Verbose value is the default, so a subclass can turn it on before
                // Run(string[]) is called.
                Verbose = GetBoolArgument("verbose", Verbose);
                result = Run();
            }
            catch (Exception ex)
            {
                ReportException(ex.Message);
                // Any exception from Run() becomes -1, and PauseAtEnd still runs afterwards.
                result = -1;
            }
            PauseAtEnd(); 

            return result;
        }

#endregion for mains from command line
        #endregion public methods
    }


}
