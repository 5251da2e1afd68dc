/*
 * An XML document type with a UserInput root whose child elements record an installer's
 * application name, source and target locations, versions and product codes. Each property reads
 * or writes one same-named child element under the root. Strings go through GetElementString, and
 * locations are returned as IUrl through GetElementUrl. The constructors chain to the XmlFile base
 * with optional root and content, and turn on indented output with attributes on new lines.
 */
namespace BELRIDOR.FoundationLibrary
{
    public class InstallerFile : XmlFile
    {
        #region Properties
        /// <summary>
        /// Static, so the default installer file extension is available without an instance.
        /// </summary>
        public static string Extension
        {
            get
            {
                return FileExtensions.RalrarexInstaller.DefaultExtension;
            }
        }

        public string Application
        {
            get
            {
                return Root.GetElementString("Application");
            }

            set
            {
                Root.SetElement("Application", value);
            }
        }

        public IUrl SourceApplication
        {
            get
            {
                return Root.GetElementUrl("SourceApplication");
            }

            set
            {
                Root.SetElement("SourceApplication", value);
            }
        }

        public string SourceVersion
        {
            get
            {
                return Root.GetElementString("SourceVersion");
            }

            set
            {
                Root.SetElement("SourceVersion", value);
            }
        }

        public IUrl TargetApplication
        {
            get
            {
                return Root.GetElementUrl("TargetApplication");
            }

            set
            {
                Root.SetElement("TargetApplication", value);
            }
        }

        public string TargetVersion
        {
            get
            {
                return Root.GetElementString("TargetVersion");
            }

            set
            {
                Root.SetElement("TargetVersion", value);
            }
        }

        /// <summary>
        /// Target and source product codes are separate elements, so setting one leaves the other
        /// untouched.
        /// </summary>
        public string TargetProductCode
        {
            get
            {
                return Root.GetElementString("TargetProductCode");
            }

            set
            {
                Root.SetElement("TargetProductCode", value);
            }
        }

        public string SourceProductCode
        {
            get
            {
                return Root.GetElementString("SourceProductCode");
            }

            set
            {
                Root.SetElement("SourceProductCode", value);
            }
        }

        public override string RootTag
        {
            get
            {
                return "UserInput";
            }
        }
        #endregion
        #region Create
        /// <summary>
        /// Both shorter constructors pass null for the root and content they omit.
        /// </summary>
        public InstallerFile()
            : this(null, null)
        {
        }

        public InstallerFile(string root)
            : this(root, null)
        {
        }

        // This guy creates and opens an installer file
        public InstallerFile(string root, string content)
            : base(root, content)
        {
            // These output settings are set here, so every constructor path ends up with them.
            NewLineOnAttributes = true;
            Indent = true;
        }
        #endregion
    }
}
