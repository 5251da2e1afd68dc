/*
 * Stores the settings for importing a help project and exporting it to an application target as
 * child elements of an XML document whose root tag is ImportOptions, with loading and saving
 * handled by the XmlFile base. Each property reads its value from a named child element, and each
 * setter writes the element before raising a property-changed notification under the property's
 * name. The UI properties translate between a display form and the stored form: recipients as a
 * newline list or a pipe list, and the target link as a file system path string or a Url.
 * LastTargetOutputFile loads a DocSetTargetOutputFile from LastOutput on demand and keeps it for
 * reuse. Many getters supply a default when the element holds no value, such as "MyOutput" for
 * OutputName and XamlHelpCompressed for OutputType.
 */
using System;

using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{  
	// Represents the import options used to import a Help Authoring Environment project and export it to an application target
	public class ImportOptionsFile : XmlFile
	{
  
		//----------------------------------------------------------------------- 
		#region PUBLIC PROPERTIES


		// Submissions server
		public string SubmissionServer
		{ 
  			// Kept as plain text; the value is not checked or parsed here.
  			get { return Element.GetElementString("SubmissionServer"); }
			set 
			{ 
          		Element.SetElementValue("SubmissionServer", value); 
                // The notification is raised after the element is written, so a listener that
                // reads the property back sees the new value.
                RaisePropertyChangedEvent("SubmissionServer");
			}
		}
		
		// Expiration day count
		public string ExpirationDayCount
		{ 
  			// The day count is kept as a string, so a non-numeric entry is stored without
  			// complaint and any conversion is left to the caller.
  			get { return Element.GetElementString("ExpirationDayCount"); }
			set 
			{ 
          		Element.SetElementValue("ExpirationDayCount", value); 
                RaisePropertyChangedEvent("ExpirationDayCount");
			}
		}


        /// <summary>
        /// The stored recipient list, in the form that UIReportRecipients writes with
        /// StringParseMethod.newLinesToPipes.
        /// </summary>
        public string ReportRecipients
        {
            get { return Element.GetElementString("ReportRecipients"); }
            set
            {
                Element.SetElementValue("ReportRecipients", value);
                RaisePropertyChangedEvent("ReportRecipients");
            }
        }

          
        /// <summary>
        /// Converts between the stored recipient list and an editable display form, sending values
        /// through StringList in both directions.
        /// </summary>
        public string UIReportRecipients
        {
            get 
            {
                // The stored text is parsed with newLinesToPipes and then rendered with
                // pipesToNewlines for display.
                StringList list = new StringList(ReportRecipients, StringParseMethod.newLinesToPipes);
                return list.ToString(StringParseMethod.pipesToNewlines);
            }
            set
            {
                // The setter reverses the getter's conversion and assigns through
                // ReportRecipients. Only the ReportRecipients notification is raised, not one for
                // UIReportRecipients.
                StringList list = new StringList(value, StringParseMethod.pipesToNewlines);
                ReportRecipients = list.ToString(StringParseMethod.newLinesToPipes);
            }
        }

		// All questions are handled as mandatory
		public bool AllQuestionsAreMandatory
		{ 
  			get { return Element.GetElementBool("AllQuestionsAreMandatory"); }
			set 
			{ 
          		Element.SetElementValue("AllQuestionsAreMandatory", value);
                RaisePropertyChangedEvent("AllQuestionsAreMandatory");
			}
		}
		
		// Duration of page animation transitions
		public string TransitionDuration
		{ 
  			get { return Element.GetElementString("TransitionDuration"); }
			set 
			{ 
          		Element.SetElementValue("TransitionDuration", value); 
                RaisePropertyChangedEvent("TransitionDuration");
			}
		}
		
		// Type of page animation transitions
		public Transition? TransitionType
		{ 
  			// Read through the nullable-enum helper, so the property type is Transition? rather
  			// than Transition.
  			get { return Element.GetElementNullableEnum<Transition>("TransitionType"); }
			set 
			{ 
          		Element.SetElementValue("TransitionType", value); 
                RaisePropertyChangedEvent("TransitionType");
			}
		}
		
		// Direction of page animation transitions
		public Direction? TransitionDirection
		{ 
  			get { return Element.GetElementNullableEnum<Direction>("TransitionDirection"); }
			set 
			{ 
          		Element.SetElementValue("TransitionDirection", value); 
                RaisePropertyChangedEvent("TransitionDirection");
			}
		}
		
		// Fade during page animation transitions
		public bool TransitionFade
		{ 
  			get { return Element.GetElementBool("TransitionFade"); }
			set 
			{ 
          		Element.SetElementValue("TransitionFade", value); 
                RaisePropertyChangedEvent("TransitionFade");
			}
		}
		
		// Location of FTP folder
		public string FtpFolder
		{ 
  			get { return Element.GetElementString("FtpFolder"); }
			set 
			{ 
          		Element.SetElementValue("FtpFolder", value);
                RaisePropertyChangedEvent("FtpFolder");
			}
		}
		
		// User name for FTP server
		public string FtpUserName
		{ 
  			get { return Element.GetElementString("FtpUserName"); }
			set 
			{ 
          		Element.SetElementValue("FtpUserName", value);
                RaisePropertyChangedEvent("FtpUserName");
			}
		}
		
		// Location of FTP server
		public string FtpServer
		{ 
  			get { return Element.GetElementString("FtpServer"); }
			set 
			{ 
          		Element.SetElementValue("FtpServer", value);
                RaisePropertyChangedEvent("FtpServer");
			}
		}

        /// <summary>
        /// Derived from LastOutputFile with no element of its own. It is null when LastOutputFile
        /// is null, and because it has no setter it raises no change notification.
        /// </summary>
        public IUrl OutputFolder
        {
            get 
            {
                if (LastOutputFile != null)
                {
                    return LastOutputFile.ToFolder();
                }

                return null;
            }
        }

        public string UISilverlightTargetApplicationLink
        {
            // Shows the stored Url as a file system path string for editing.
            get { return SilverlightTargetApplicationLink.SafeToFileSystemPath(); }
            set
            {
                // A value that IsNull reports as null clears the link; any other string is wrapped
                // in a new Url.
                if (value.IsNull())
                {
                    SilverlightTargetApplicationLink = null;
                }
                else
                {
                    SilverlightTargetApplicationLink = new Url(value);
                }

                // SilverlightTargetApplicationLink's own setter has already raised this name, so
                // it fires twice. The UI name is raised as well so that bindings to either
                // property refresh.
                RaisePropertyChangedEvent("SilverlightTargetApplicationLink");
                RaisePropertyChangedEvent("UISilverlightTargetApplicationLink");
            }
        }
  
  
		// folder of target application
		public IUrl SilverlightTargetApplicationLink
		{ 
  			get { return Root.GetElementUrl("SilverlightTargetApplicationLink"); }
			set 
			{ 
          		Root.SetElement("SilverlightTargetApplicationLink", value);
                RaisePropertyChangedEvent("SilverlightTargetApplicationLink");
			}
		}


		// imported help file
		public IUrl ImportedFile
		{ 
  			get { return Root.GetElementUrl("ImportedFile"); }
			set 
			{ 
          		Root.SetElement("ImportedFile", value);
                RaisePropertyChangedEvent("ImportedFile");
			}
		}
  
		// Last output
		public IUrl LastOutputFile
		{ 
            
  			get { return Root.GetElementUrl("LastOutputFile"); }
			set 
			{ 
          		Root.SetElement("LastOutputFile", value);
                RaisePropertyChangedEvent("LastOutputFile");
			}
		}
  
		// Last output
		public TargetType? LastOutputType
		{ 
  			// Read as a nullable TargetType from Root, and written with SetElementEnum rather than
  			// SetElement.
  			get { return Root.GetElementNullableEnum<TargetType>("LastOutputType"); }
			set 
			{ 
          		Root.SetElementEnum("LastOutputType", value);
                RaisePropertyChangedEvent("LastOutputType");
			}
		}

		// Last output
		public IUrl LastOutput
		{ 
  			get { return Root.GetElementUrl("LastOutput"); }
			set 
			{ 
          		Root.SetElement("LastOutput", value);
                RaisePropertyChangedEvent("LastOutput");
			}
		}

        /// <summary>
        /// Holds the output file last loaded by the LastTargetOutputFile getter, or the object
        /// assigned through its setter.
        /// </summary>
        DocSetTargetOutputFile _mLastTargetOutputFile;
        public DocSetTargetOutputFile LastTargetOutputFile
        {
            get
            {
                // LastOutput is read once into a local, so the null check, the existence check,
                // the cache comparison and the load all use the same Url.
                IUrl lastOutput = LastOutput;

                if (lastOutput == null)
                {
                    return null;
                }

                // When the file is missing the getter returns null, but the cached object is kept.
                if (!lastOutput.DoesFileExist())
                {
                    return null;
                }

                // Casting both sides to object forces a reference comparison, so the cache is
                // reused only when it was loaded from this same Url instance. A distinct but equal
                // Url causes a reload.
                if (_mLastTargetOutputFile != null && (object)_mLastTargetOutputFile.SourceUrl == (object)lastOutput)
                {
                    return _mLastTargetOutputFile;
                }

                // A new instance replaces the cache before Load runs, so if Load throws the field
                // already holds the unloaded object.
                _mLastTargetOutputFile = new DocSetTargetOutputFile();
                _mLastTargetOutputFile.Load(lastOutput);
                
                return _mLastTargetOutputFile;
            }
            // Replaces the cache directly and raises no notification. The getter keeps this value
            // only while its SourceUrl is the same instance as LastOutput.
            set { _mLastTargetOutputFile = value; }
        }

        public bool ConvertStyles
        {
            // Defaults to false when no value is stored.
            get { return Root.GetElementBool("ConvertStyles", false); }
            set 
            {
                Root.SetElement("ConvertStyles", value);
                RaisePropertyChangedEvent("ConvertStyles");
            }
        }
        
		// Title of document help set
		public string OutputTitle
		{ 
  			get { return Root.GetElementString("OutputTitle"); }
			set 
			{ 
          		Root.SetElement("OutputTitle", value); 
                RaisePropertyChangedEvent("OutputTitle");
			}
		}
		
		// Name of expanded html project files
		public string OutputName
		{ 
  			// Falls back to "MyOutput" when no name is stored.
  			get { return Root.GetElementString("OutputName", "MyOutput"); }
			set 
			{ 
          		Root.SetElement("OutputName", value); 
                RaisePropertyChangedEvent("OutputName");
			}
		}
		
		// Output format
		public TargetType OutputType
		{ 
  			// Falls back to TargetType.XamlHelpCompressed when no output type is stored.
  			get { return Root.GetElementEnum<TargetType>("OutputType", TargetType.XamlHelpCompressed); }
			set 
			{ 
          		Root.SetElement<TargetType>("OutputType", value); 
                RaisePropertyChangedEvent("OutputType");
			}
		}
		
		// What heading level to indicate a new topic
		public int? TopicAutoHeadingLevel
		{ 
  			get { return Root.GetElementNullableInt("TopicAutoHeadingLevel"); }
			set 
			{ 
          		// The nullable value is passed to SetElement<int> unchanged, so a null heading
          		// level goes to the helper as it is.
          		Root.SetElement<int>("TopicAutoHeadingLevel", value); 
                RaisePropertyChangedEvent("TopicAutoHeadingLevel");
			}
		}
		
		// If paragraph immedately follows a topic heading, this setting controls whether the paragraph is to be removed
		public bool AutoRemoveEmptyParagraphsAfterHeadings
		{ 
  			// Defaults to true, so empty paragraphs after headings are removed unless this is
  			// turned off.
  			get { return Root.GetElementBool("AutoRemoveEmptyParagraphsAfterHeadings", true); }
			set 
			{ 
          		Root.SetElement("AutoRemoveEmptyParagraphsAfterHeadings", value); 
                RaisePropertyChangedEvent("AutoRemoveEmptyParagraphsAfterHeadings");
			}
		}
		
		// If checked, any text that doesn't conform to a defined style will be assigned what is called a local style, and given the name of the style it is based on, plus a numeric suffix.
		public bool ConvertLocalParagraphFormatting
		{ 
  			get { return Root.GetElementBool("ConvertLocalParagraphFormatting", false); }
			set 
			{ 
          		Root.SetElement("ConvertLocalParagraphFormatting", value); 
                RaisePropertyChangedEvent("ConvertLocalParagraphFormatting");
			}
		}
		
		public bool ConvertLocalParagraphTextFormatting
		{ 
  			// Defaults to true, unlike ConvertLocalParagraphFormatting, which defaults to false.
  			get { return Root.GetElementBool("ConvertLocalParagraphTextFormatting", true); }
			set 
			{ 
          		Root.SetElement("ConvertLocalParagraphTextFormatting", value); 
                RaisePropertyChangedEvent("ConvertLocalParagraphTextFormatting");
			}
		}
		
		// If checked, character formatting will be extracted automatically and applied as required.
		public bool ConvertCharFonts
		{ 
  			get { return Root.GetElementBool("ConvertCharFonts", false); }
			set 
			{ 
          		Root.SetElement("ConvertCharFonts", value); 
                RaisePropertyChangedEvent("ConvertCharFonts");
			}
		}
		
		// Google Analytics ID
		public string GoogleAnalyticsId
		{ 
  			get { return Root.GetElementString("GoogleAnalyticsId"); }
			set 
			{ 
          		Root.SetElement("GoogleAnalyticsId", value); 
                RaisePropertyChangedEvent("GoogleAnalyticsId");
			}
		}


        // Append a mini table of contents to each page
        public bool AutoAppendMiniToc
        {
            // Defaults to true. The setter calls SetElementValue on Root, while its neighbours use
            // SetElement.
            get { return Root.GetElementBool("AutoAppendMiniToc", true); }
            set
            {
                Root.SetElementValue("AutoAppendMiniToc", value);
                RaisePropertyChangedEvent("AutoAppendMiniToc");
            }
        }

		#endregion //PUBLIC PROPERTIES
		#region OVERRIDE PROPERTIES


		/// <summary>
		/// Names the root element expected in, and written to, the XML document.
		/// </summary>
		public override string RootTag { get { return "ImportOptions"; } }
		

		#endregion //OVERRIDE PROPERTIES
		#region CONSTRUCTORS


		/// <summary>
		/// Passes null root and content to the base constructor through the two-string overload.
		/// </summary>
		public ImportOptionsFile() : this(null, null) { }
		
		public ImportOptionsFile(string root, string content) : base(root, content)
		{
			// The formatting flags are set after the base constructor has run, so saved output
			// puts each attribute on its own line and indents nested elements.
			NewLineOnAttributes = true;
			Indent = true;
		}
		
		public ImportOptionsFile(XDocument doc) : base(doc)
		{
			// Applies the same formatting as the string constructor, so a file built from an
			// existing XDocument is saved in the same layout.
			NewLineOnAttributes = true;
			Indent = true;
		}


		#endregion //CONSTRUCTORS
		#region INITIALIZATION  


		/// <summary>
		/// Only delegates to the base class; there is nothing cached that is specific to import
		/// options.
		/// </summary>
		protected override void Cache()
		{
			base.Cache();
        }
        
		/// <summary>
		/// Only delegates to the base class, matching Cache.
		/// </summary>
		protected override void Uncache()
		{
			base.Uncache();
		}


		#endregion //INITIALIZATION
	}
}
