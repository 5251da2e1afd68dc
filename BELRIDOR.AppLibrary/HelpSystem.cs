/*
 * Abstract base for loaded help systems. The static Load picks a concrete subclass from the URL's
 * file name or extension, calls LoadHelpSystem(IUrl) (which sets SourceUrl, then runs the subclass
 * loader, then LoadSettings) and stores the result in Current. Favorite topics, favorite searches
 * and the auto-sync TOC flag are persisted under a settings key derived from SourceUrl. The class
 * also resolves context-help ids by walking up from the focused element and exposes doc-set values
 * by name through LookupVariable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;
using System.Xml.Linq;

namespace BELRIDOR.AppLibrary
{
	public abstract class HelpSystem : DisposableResponderController, IVariableSource
	{
		/// <summary>
		/// Registered as an attached dependency property so the auto-sync flag can take part in WPF
		/// binding; IsAutoSyncTocEnabled wraps it.
		/// </summary>
		public static readonly DependencyProperty IsAutoSyncTocEnabledProperty = DependencyProperty.RegisterAttached("IsAutoSyncTocEnabled", typeof(Boolean), typeof(HelpSystem), null);

		public Boolean IsAutoSyncTocEnabled {get { return (Boolean) GetValue(IsAutoSyncTocEnabledProperty); } set { SetValue(IsAutoSyncTocEnabledProperty, value); }}

		/// <summary>
		/// The navigation stacks are exposed through BackStack and ForwardStack, which hand out
		/// these same instances.
		/// </summary>
		private Stack<NavigationEntry> _mBackStack = new Stack<NavigationEntry>();
		private Stack<NavigationEntry> _mForwardStack = new Stack<NavigationEntry>();

		public IUrl SourceUrl { get; set; }
		public HelpSystemFile RootFile { get; set; }

		/// <summary>
		/// Assigned by Load only after loading succeeds, so a failed load leaves the previous value
		/// in place.
		/// </summary>
		public static HelpSystem Current { get; set; }

		public IUrl CurrentTopic { get; set; }
		public Boolean IsAutoSyncTocEnabledByDefault { get; set; }
		public String CurrentSearch { get; set; }
		public UserInputFile CurrentInput { get; set; }
		public SubmitStatus SubmitStatus { get; set; }
		public SubmitStatus? DownloadedSubmitStatus { get; set; }
		public DocumentCompiler DocumentCompiler { get; set; }
		public static Uri ReturnPageSource { get; set; }
		public static Uri HomePageSource { get; set; }
		public Int32 WithinNavigation { get; set; }
		public Stack<NavigationEntry> BackStack { get {return _mBackStack;} }
		public Stack<NavigationEntry> ForwardStack { get {return _mForwardStack;} }

		public ObservableCollection<UIValueHolder> _mFavoriteSearches = new ObservableCollection<UIValueHolder>();
		/// <summary>
		/// LoadSettings assigns fresh collections through these setters rather than clearing the
		/// existing ones.
		/// </summary>
		public ObservableCollection<UIValueHolder> FavoriteSearches {get { return _mFavoriteSearches; } set { _mFavoriteSearches = value; }}

		public ObservableCollection<UIUrl> _mFavoriteTopics = new ObservableCollection<UIUrl>();
		public ObservableCollection<UIUrl> FavoriteTopics {get { return _mFavoriteTopics; } set { _mFavoriteTopics = value; }}

		/// <summary>
		/// Every help system starts with an empty user-input file and a DocumentCompiler bound to
		/// itself.
		/// </summary>
		public HelpSystem(UIElement c) : base(c)
		{
			CurrentInput = new UserInputFile();
			DocumentCompiler = new DocumentCompiler(this);
		}

		/// <summary>
		/// Branches are tested in order and the first match wins. RoboHelp is matched by exact file
		/// name, ignoring case; the others are matched by extension. Silverlight and XamlHelp both
		/// yield XamlHelpHelpSystem, AndroidApp and AndroidHelp both yield AndroidHelpHelpSystem,
		/// and anything else throws.
		/// </summary>
		public static HelpSystem Load(IUrl url, UIElement owner)
		{
			if(url.HasExtensionIn(FileExtensions.DotNetHelp.Extensions))
			{
				FlareHelpSystem hs = new FlareHelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} 
			else if(url.Name.EqualsIgnoreCase(FileExtensions.RoboHelp.ProjectFile))
			{
				RoboHelp7HelpSystem hs = new RoboHelp7HelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} 
			else if(url.HasExtensionIn(FileExtensions.Silverlight.Extensions)) 
			{
				XamlHelpHelpSystem hs = new XamlHelpHelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} 
			else if(url.HasExtensionIn(FileExtensions.AndroidApp.Extensions)) 
			{
				AndroidHelpHelpSystem hs = new AndroidHelpHelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} 
			else if(url.HasExtensionIn(FileExtensions.AndroidHelp.Extensions)) 
			{
				AndroidHelpHelpSystem hs = new AndroidHelpHelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} 
			else if(url.HasExtensionIn(FileExtensions.XamlHelp.Extensions)) 
			{
				XamlHelpHelpSystem hs = new XamlHelpHelpSystem(owner);
				hs.LoadHelpSystem(url);
				Current = hs; 
				return hs;
			} else throw new Exception("Unsupported help system");
		}

		/// <summary>
		/// SourceUrl must be set first because the subclass loader reads it. Settings come last
		/// because they need RegistryRoot, which is derived from SourceUrl, and the loaded content
		/// for LookupDefaultTopic.
		/// </summary>
		public void LoadHelpSystem(IUrl url)
		{
			SourceUrl = url;

			LoadHelpSystem();
			LoadSettings();
		}

		protected abstract void LoadHelpSystem();

		/// <summary>
		/// Unknown variable names yield null.
		/// </summary>
		public virtual Object LookupVariable(String name)
		{
		    if(name == "DocSetExpirationDate") return DocSetExpirationDate;
		    if(name == "DocSetId") return DocSetId;
		    if(name == "DocSetType") return DocSetType;
			else if(name == "DocSetFriendlyName") return DocSetFriendlyName;
			return null;
		}

		public String FindFocusedContextHelpId()
		{
			// Starts from the element with keyboard focus; yields null when nothing is focused.
			DependencyObject p = Keyboard.FocusedElement as DependencyObject;
			return FindFocusedContextHelpId(p);
		}

		/// <summary>
		/// At each element, sources are tried in order: IContextHelpSource, the Custom attached id,
		/// then a Tag beginning with "ContextHelpId:". Content elements climb through their logical
		/// Parent. Other elements first try their type name as an id and then climb the visual
		/// tree. The result is null if the root is reached without a match.
		/// </summary>
		public String FindFocusedContextHelpId(DependencyObject loop)
		{
    	    if(loop == null) return null;

			String t = null;

			while(loop != null)
            {
				if(loop is IContextHelpSource) 
				{
					t = (loop as IContextHelpSource).ContextHelpId;
					if(!t.IsNull()) break;
				}
				if(loop is UIElement)
				{
					t = Custom.GetContextHelpId(loop as UIElement);
					if(!t.IsNull()) break;
				}
				if(loop is FrameworkElement)
				{
	            	String x = (loop as FrameworkElement).Tag as String;
	            	if(x != null && x.StartsWith("ContextHelpId:")) 
					{ 
						// 14 is the length of the "ContextHelpId:" prefix, so a Tag of
						// "ContextHelpId:Save" yields "Save".
						t = x.Substring(14);
						if(!t.IsNull()) break;
					}
				}
				if(loop is FrameworkContentElement)
				{
	            	String x = (loop as FrameworkContentElement).Tag as String;
	            	if(x != null && x.StartsWith("ContextHelpId:"))
					{
						t = x.Substring(14);
						if(!t.IsNull()) break;
					}
					loop = (loop as FrameworkContentElement).Parent;
				} 
				else 
				{
					// A type name such as "Button" is accepted as the id only if LookupContextHelp
					// maps it to a topic.
					String q = loop.GetType().Name;
					IUrl w = LookupContextHelp(q);
					if(w != null)
					{
						t = q;
						break;
					}
	           		loop = VisualTreeHelper.GetParent(loop);
				}
			}
			return t;
		}

		String _mRegistryRoot;
		/// <summary>
		/// Lazily derived from a hash of SourceUrl's name. Setting it drops the cached settings, so
		/// the next Settings access opens the store under the new key.
		/// </summary>
		public String RegistryRoot 
		{
			get 
			{ 
				if(_mRegistryRoot == null) _mRegistryRoot = SourceUrl.GetNameHashCode(); 
				return _mRegistryRoot; 
			} 
			set 
			{
				_mRegistryRoot = value;
				_mSettings = null; 
			}
		}

		PersistentSettings _mSettings;
		public PersistentSettings Settings 
		{ 
			get 
			{ 
				// Created on first use in the shared store under "HelpSystems/" followed by
				// RegistryRoot.
				if(_mSettings == null) _mSettings = new PersistentSettings(PersistentSettings.Shared, "HelpSystems/" + RegistryRoot); 
				return _mSettings;
			} 
		}

        /// <summary>
        /// Replaces both favorites collections from storage and reads auto-sync, falling back to
        /// IsAutoSyncTocEnabledByDefault. It also resets CurrentTopic to the default topic, which
        /// requires the content to be loaded already.
        /// </summary>
        public virtual void LoadSettings()
		{
			FavoriteTopics = new ObservableCollection<UIUrl>();
			Settings.GetUrlList("FavoriteTopics").ForEach(delegate(IUrl p) { FavoriteTopics.Add(new UIUrl(p)); });
			FavoriteSearches = new ObservableCollection<UIValueHolder>();
			Settings.GetStringList("FavoriteSearches").ForEach(delegate(String p) { FavoriteSearches.Add(new UIValueHolder(p)); });
			IsAutoSyncTocEnabled = Settings.GetBool("IsAutoSyncTocEnabled", IsAutoSyncTocEnabledByDefault);
			CurrentTopic = LookupDefaultTopic();
		}

		/// <summary>
		/// Writes all three persisted values together, so any single change rewrites all of them.
		/// </summary>
		public virtual void SaveSettings()
		{
			Settings.Set("FavoriteTopics", new IUrlList(from p in FavoriteTopics select p.Url));
			Settings.Set("FavoriteSearches", new StringList(from p in FavoriteSearches select p.ToString()));
			Settings.Set("IsAutoSyncTocEnabled", IsAutoSyncTocEnabled);
		}

		/// <summary>
		/// Rebuilds the list from the current entries; AddUnique leaves a duplicate phrase out. The
		/// list is sorted and the collection refilled, then the phrase is tracked and settings are
		/// saved.
		/// </summary>
		public void AddFavoriteSearchPhrase(String s)
		{
			StringList c = new StringList(from p in FavoriteSearches select p.ToString());
			c.AddUnique(s);
			c.Sort();
			FavoriteSearches.Clear(); foreach(String s2 in c) FavoriteSearches.Add(new UIValueHolder(s2));
			ApplicationTracker.Default.TrackHelpFavoriteSearchPhrase(s);
			SaveSettings();
		}

		/// <summary>
		/// Same pattern as for search phrases, but topics are deduplicated by URL and sorted on
		/// title.
		/// </summary>
		public void AddFavoriteTopic(IUrl url)
		{
			IUrlList c = new IUrlList(from p in FavoriteTopics select p.Url);
			c.AddUnique(url);
			c.SortOnTitle();
			FavoriteTopics.Clear(); foreach(IUrl p in c) FavoriteTopics.Add(new UIUrl(p));
			ApplicationTracker.Default.TrackHelpFavoriteTopic(url);
			SaveSettings();
		}


		/// <summary>
		/// Doc-set metadata defaults: null everywhere except DocSetType, which is Help; subclasses
		/// override what their format provides.
		/// </summary>
		public virtual HelpLayout? HelpLayout { get { return null; } }
		public virtual DocSetType DocSetType { get { return DocSetType.Help; } }
		public virtual String DocSetId { get { return null; } }
		public virtual String DocSetFriendlyName { get { return null; } }
		public virtual DateTime? DocSetExpirationDate { get { return null; } }
		public virtual String SubmissionServer { get { return null; } }
		public virtual String ReportRecipients { get { return null; } }
		public virtual String ErrorRecipients { get { return null; } }
		public virtual String FeedbackRecipients { get { return null; } }
		public virtual String GoogleAnalyticsId { get { return null; } }
		public virtual IUrl OnSubmittedPage { get { return null; } }
		public virtual IUrl SubmitPage { get { return null; } }

		public abstract IEnumerable<ISearchDatabase> SearchDatabases { get; }
		public abstract Boolean HasToc { get; }
		public abstract Boolean HasBrowseSequence { get; }
		public abstract Boolean HasIndex { get; }
		public abstract Boolean HasSearchDatabase { get; }
		public abstract Boolean HasContextHelp { get; }
		public abstract Boolean HasGlossary { get; }
		public abstract Boolean HasConcepts { get; }
		public abstract SearchType SearchType { get; }
		public abstract Int32 NGramSize { get; }
		public abstract void LoadToc(TocHelpPane pane);
		public abstract void LoadIndex(IndexHelpPane pane);
		public abstract void LoadBrowseSequence(BrowseSequenceHelpPane pane);
		public abstract void LoadGlossary(GlossaryHelpPane pane);
		public abstract IUrl LookupContextHelp(String id);
		public abstract IUrlList LookupConcept(String concept);
		public abstract IUrl LookupDefaultTopic();
	}
}
