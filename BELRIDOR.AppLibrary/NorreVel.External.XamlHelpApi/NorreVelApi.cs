/*
 * A static entry point that holds one loaded HelpSystem and up to four host ContentControls, for
 * table of contents, search, index and topic. Assigning a container loads resources and stores it.
 * A non-null container gets a new pane of the matching kind, which is handed the current help
 * system and refreshed. LoadHelpSystem replaces the help system and pushes it to every pane still
 * sitting in a container, so containers may be set before or after loading. SetExcludeConditions
 * and AddVariableProvider work only once a help system is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using System.Windows.Controls.Primitives;
using BELRIDOR.FoundationLibrary;

namespace NorreVel.External.XamlHelpApi
{
    public static class XamlHelpInterface
    {
        /// <summary>
        /// One host per pane kind; null means that kind of pane is not shown anywhere.
        /// </summary>
        private static ContentControl _smTocContainer = null;
        private static ContentControl _smSearchContainer = null;
        private static ContentControl _smIndexContainer = null;
        private static ContentControl _smTopicContainer = null;

        /// <summary>
        /// Null until LoadHelpSystem succeeds, which IsLoaded reports. Each later LoadHelpSystem
        /// call replaces it.
        /// </summary>
        static HelpSystem LoadedHelpSystem { get; set; }

        public static bool IsLoaded
        {
            get
            {
                return LoadedHelpSystem != null;
            }
        }

        public static ContentControl TocContainer
        {
            get
            {
                return _smTocContainer;
            }
            set
            {
                // Resources are loaded on every assignment, null included, before any pane is
                // created.
                CustomApplication.LoadResources();

                _smTocContainer = value;

                // Assigning null only clears the field. The old container keeps its pane, but
                // Panes no longer reaches it.
                if (value != null)
                {
                    TocHelpPane p = new TocHelpPane();
                    TocContainer.Content = p;
                    // If no help system is loaded yet, this is null; a later LoadHelpSystem fills
                    // it in through Panes.
                    p.HelpSystem = LoadedHelpSystem;
                    p.Refresh();
                }
            }
        }

        /// <summary>
        /// Same steps as TocContainer, with a SearchHelpPane.
        /// </summary>
        public static ContentControl SearchContainer
        {
            get
            {
                return _smSearchContainer;
            }
            set
            {
                CustomApplication.LoadResources();

                _smSearchContainer = value;

                if (value != null)
                {
                    SearchHelpPane p = new SearchHelpPane();
                    SearchContainer.Content = p;
                    p.HelpSystem = LoadedHelpSystem;
                    p.Refresh();
                }
            }
        }

        public static ContentControl IndexContainer
        {
            get
            {
                return _smIndexContainer;
            }
            set
            {
                CustomApplication.LoadResources();

                _smIndexContainer = value;

                if (value != null)
                {
                    IndexHelpPane p = new IndexHelpPane();
                    IndexContainer.Content = p;
                    p.HelpSystem = LoadedHelpSystem;
                    p.Refresh();
                }
            }
        }

        public static ContentControl TopicContainer
        {
            get
            {
                return _smTopicContainer;
            }
            set
            {
                CustomApplication.LoadResources();

                _smTopicContainer = value;

                if (value != null)
                {
                    TopicHelpPane p = new TopicHelpPane();
                    TopicContainer.Content = p;
                    p.HelpSystem = LoadedHelpSystem;
                    p.Refresh();
                }
            }
        }

        /// <summary>
        /// Yields in the order TOC, index, search, topic. It skips null containers and any
        /// container whose Content has since been replaced by something that is not a HelpPane.
        /// </summary>
        static IEnumerable<HelpPane> Panes
        {
            get
            {
                if (TocContainer != null && TocContainer.Content is HelpPane)
                {
                    yield return TocContainer.Content as HelpPane;
                }

                if (IndexContainer != null && IndexContainer.Content is HelpPane)
                {
                    yield return IndexContainer.Content as HelpPane;
                }

                if (SearchContainer != null && SearchContainer.Content is HelpPane)
                {
                    yield return SearchContainer.Content as HelpPane;
                }

                if (TopicContainer != null && TopicContainer.Content is HelpPane)
                {
                    yield return TopicContainer.Content as HelpPane;
                }
            }
        }

        public static void LoadHelpSystem(string path)
        {
            CustomApplication.LoadResources();

            IUrl url = new Url(path);
            // The main window's Content must be a UIElement, or the cast throws
            // InvalidCastException. With no main window, accessing Content throws
            // NullReferenceException.
            LoadedHelpSystem = HelpSystem.Load(url, (UIElement)Application.Current.MainWindow.Content);

            // Panes created before this load get the new system here; panes created afterwards get
            // it in the container setters.
            foreach (HelpPane pane in Panes)
            {
                pane.HelpSystem = LoadedHelpSystem;
            }
        }

        /// <summary>
        /// Throws a plain Exception when nothing is loaded. Each call replaces ExcludeConditions
        /// with a new ConditionList built from conds rather than adding to the old one.
        /// </summary>
        public static void SetExcludeConditions(IEnumerable<string> conds)
        {
            if (LoadedHelpSystem == null)
            {
                throw new Exception("SetExcludeConditions: No loaded help system. Use 'LoadHelpSystem' to load one.");
            }

            LoadedHelpSystem.DocumentCompiler.ExcludeConditions = new ConditionList(conds);
        }

        /// <summary>
        /// Throws when nothing is loaded. Sources accumulate across calls, on whichever HelpSystem
        /// is loaded at the time.
        /// </summary>
        public static void AddVariableProvider(IVariableSource src)
        {
            if (LoadedHelpSystem == null)
            {
                throw new Exception("AddVariableProvider: No loaded help system. Use 'LoadHelpSystem' to load one.");
            }

            LoadedHelpSystem.DocumentCompiler.VariableSources.Add(src);
        }
    }
}
