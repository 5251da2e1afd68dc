/*
 * Sets up an in-app help system for a WPF application. The static Load overloads create one shared
 * HelpLoader the first time they are called. They copy the owning window's title into any program
 * title that is still null, then call LoadHelp. LoadHelp binds the Help command on the root
 * element, loads the HelpSystem from RootFile and docks a contents pane and a topic pane in
 * PaneDock. Setting a container property builds the matching pane inside that container and gives
 * it the HelpSystem current at that moment, which is null before LoadHelp has run.
 */
namespace BELRIDOR.AppLibrary
{
using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;

	public class HelpLoader {
        ContentControl _mTocContainer=null;
		public ContentControl TocContainer {
			get {
				return _mTocContainer;
			}
			set {
                CustomApplication.LoadResources();

				_mTocContainer=value;

                // Setting null only clears the field; the pane already placed in the previous
                // container is left there.
                if (value != null)
                {
                    var newPane = new TocHelpPane();
                    TocContainer.Content = newPane;
                    newPane.HelpSystem = HelpSystem;
                    newPane.Refresh();
                }
			}
		}

        ContentControl _mSearchContainer = null;
		public ContentControl SearchContainer {
			get {
				return _mSearchContainer;
			}
			set {
				_mSearchContainer=value;

                if (value != null)
                {
                    var newPane = new SearchHelpPane();
                    SearchContainer.Content = newPane;
                    newPane.HelpSystem = HelpSystem;
                    newPane.Refresh();
                }
			}
		}

        ContentControl _mIndexContainer = null;
        public ContentControl IndexContainer {
			get {
				return _mIndexContainer;
			}
			set {
                CustomApplication.LoadResources();

				_mIndexContainer=value;

                if (value != null)
                {
                    var newPane = new IndexHelpPane();
                    IndexContainer.Content = newPane;
                    newPane.HelpSystem = HelpSystem;
                    newPane.Refresh();
                }
			}
		}

        ContentControl _mTopicContainer = null;
        public ContentControl TopicContainer {
			get {
				return _mTopicContainer;
			}
			set {
				_mTopicContainer=value;

                if (value != null)
                {
                    var newPane = new TopicHelpPane();
                    TopicContainer.Content = newPane;
                    newPane.HelpSystem = HelpSystem;
                    newPane.Refresh();
                }
			}
		}

        ContentControl _mFavoritesContainer = null;
        public ContentControl FavoritesContainer
        {
            get
            {
                return _mFavoritesContainer;
            }
            set
            {
                _mFavoritesContainer = value;

                if (value != null)
                {
                    var newPane = new FavoritesHelpPane();
                    _mFavoritesContainer.Content = newPane;
                    newPane.HelpSystem = HelpSystem;
                    newPane.Refresh();
                }
            }
        }

		/// <summary>The help system's contents and topic panes, docked by LoadHelp: the whole help UI to place in a page.</summary>
		public PaneDock PaneDock {get;private set;}

		/// <summary>
		/// Read when LoadHelp runs, to decide whether to bind the Help command, and read again each
		/// time the command runs or is queried. Turning it off later disables F1 without removing
		/// the binding.
		/// </summary>
		public bool HandleF1 {get;set;}
		public UIElement Owner {get;set;}
		public HelpSystem HelpSystem {get;set;}
		/// <summary>
		/// Turned into a Url by both LoadHelp and RunModalHelp; the constructor sets it to the
		/// embedded help package.
		/// </summary>
		public String RootFile {get;set;}
		public HelpLayout HelpLayout {get;set;}
        public Size ModalStartupSize { get; set; }

        public HelpLoader()
        {
			HandleF1=true;
			HelpLayout=HelpLayout.Standard;
            ModalStartupSize = new Size(793, 597);

            RootFile = "embedded:$exe$/_XamlHelp/_XamlHelp.xamlhelpz";
		}

		/// <summary>
		/// Null until one of the Load overloads has run.
		/// </summary>
		public static HelpLoader Default {get{
			return _smDefault;
		}}

		// support lazy invocation of help system
		public static void LoadDefault()
        {
            // Ends in Load(null, Standard, null), so the default RootFile is used and LoadHelp
            // gets no element, which means no Help command binding is added.
            CustomApplication.SharedInitialize();
			Load(null);
		}

		public static void LoadDefault(UIElement root) {
			var l=HelpLayout.Standard;
			Load(null, l, root);
		}

		public static void Load(string path) {
			var l=HelpLayout.Standard;
			Load(path, l, null);
		}

        public static void Load(string path, HelpLayout l, UIElement root)
        {
            // Only the first call has any effect; later calls return at once, even with a
            // different path, layout or root.
            if (_smDefault != null)
            {
                return;
            }

            CustomApplication.SharedInitialize();

            var win = root.FindParentOrSelf<Window>();

            // Each title is filled only while it is still null, and only when a window was found.
            if (GlobalVariables.ProgramShortTitle == null && win != null)
            {
                GlobalVariables.ProgramShortTitle = win.Title;
            }

            if (GlobalVariables.ProgramLongTitle == null && win != null)
            {
                GlobalVariables.ProgramLongTitle = win.Title;
            }

            if (GlobalVariables.ProgramTitle == null && win != null)
            {
                GlobalVariables.ProgramTitle = win.Title;
            }

            _smDefault = new HelpLoader();
            _smDefault.HelpLayout = l;
            // A null path keeps the RootFile default set by the constructor.
            if (path != null)
            {
                _smDefault.RootFile = path;
            }
            _smDefault.LoadHelp(root);
        }

		static HelpLoader _smDefault=null;

		/// <summary>
		/// Owner is updated on every call, but everything after the HelpSystem check runs only
		/// once. The Help command binding is added before the help file is loaded.
		/// </summary>
		public void LoadHelp(UIElement el) {
            Owner = el;

            if (HelpSystem != null)
            {
				return;
			}

			if(el!=null && HandleF1) { 
				// The handler checks HandleF1 again, so a later change to the flag still applies
				// to this binding.
				el.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (x,y) => {
					if(HandleF1) {
						RunModalHelp(el);
					} 
				}, (x,y) => {
					y.CanExecute=HandleF1;
				}));
			}

            var url = new Url(RootFile);
			HelpSystem=HelpSystem.Load(url, el);

            CustomApplication.LoadResources();
            PaneDock = new PaneDock();
            // Each pane is docked first, then given the HelpSystem and refreshed.
            foreach (HelpPane pane in new HelpPane[] { new TocHelpPane(), new TopicHelpPane() })
            {
                PaneDock.DockPane(pane);
                pane.HelpSystem = HelpSystem;
                pane.Refresh();
            }
		}

		/// <summary>
		/// If help is not loaded yet, it is loaded here with el as the owner, so this can be called
		/// before LoadHelp.
		/// </summary>
		public void SetExcludeConditions(UIElement el, IEnumerable<string> conds) {
			if(HelpSystem==null) {
				LoadHelp(el);
			}

			HelpSystem.DocumentCompiler.ExcludeConditions.AddUniqueNoCase(conds);
		}

		/// <summary>
		/// Replaces the compiler's variable sources: the list is cleared, then each provider is
		/// wrapped in a VariableSourceProxy. An empty array leaves no sources.
		/// </summary>
		public void SetVariableProviders(UIElement el, object[] providers) {
			if(HelpSystem==null) {
				LoadHelp(el);
			}

			HelpSystem.DocumentCompiler.VariableSources.Clear();
			foreach(var p in providers) {
				HelpSystem.DocumentCompiler.VariableSources.Add(new VariableSourceProxy(p));
			}
		}

        /// <summary>
        /// Each call builds a new help browser and opens it at RootFile rather than reusing the
        /// loaded HelpSystem. The browser is closed once RunDialog returns.
        /// </summary>
        public void RunModalHelp(UIElement root) {
            var e = new HelpBrowserMdiEditor();
            e.EnableAutoOpenStartPage = false;
            e.StartupUrl = new Url(RootFile);
            e.StartupSize = ModalStartupSize;

			Application.Current.RunDialog(root, e);
			e.Close();
		}
    }
}
