/*
 * Routes app URLs into a pair of hosted page types and manages what happens around each page
 * change. Navigate(IUrl) wraps the target topic in a DynamicPage or DynamicPage2 URI, switching
 * type each time so the outgoing and incoming pages are different objects for a transition. Before
 * a page is left, CustomFrame_Navigating saves control values per URL and into CurrentInput, then
 * validates mandatory controls and cancels the navigation on failure. After the frame navigates,
 * CustomFrame_Navigated subscribes to the inner frame. Inner_Navigated then restores saved values,
 * rewires toggle buttons so ComputeNextPage can choose the next topic, and picks and starts a page
 * transition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Navigation;
using System.Windows.Controls.Data;
using System.Xml.Linq;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAppLibrary.ControlsNotShared;
using BELRIDOR.FoundationLibrary.Logging;

namespace BELRIDOR.AppLibrary
{
  ///<summary>
  /// A content frame that supports page transitions and page navigation (and post-back support)
  ///</summary>
    public class CustomFrame : Frame, ITransitionHost
    {
        /// <summary>
        /// An event handler a caller can hook up to be notified when the inner page changes
        /// </summary>
        public event EventHandler InnerNavigated;

        /// <summary>
        /// PreviousUrl and CurrentURL track page navigations. PreviousUrl to the page we came from and CurrentUrl to the page we're at
        /// </summary>
        public IUrl PreviousUrl { get; set; }

        ///<summary>
        /// PreviousUrl and CurrentURL track page navigations. PreviousUrl to the page we came from and CurrentUrl to the page we're at
        ///</summary>
        public IUrl CurrentUrl { get; set; }

        ///<summary>
        /// The current input file as linked with the current page. Used when saving the current page so we can save input values back into the
        /// input file the page was linked with
        ///</summary>
        public UserInputFile CurrentInput { get; set; }

        ///<summary>
        /// Set if page transitions should be visualized
        ///</summary>
        public bool EnableTransitions { get; set; }

        ///<summary>
        /// The page transition requested by the content-to-show (via an attached property). Used if we can't find an actual transition.
        /// The default is FadeTransition
        ///</summary>
        public AnimationFactory DefaultTransition { get; set; }

        ///<summary>
        /// The used page transition. Will be either the automatically selected transition (DefaultTransition) or a transition selected by the user on the TransitionPage
        ///</summary>
        public AnimationFactory UsedTransition { get; set; }

        ///<summary>
        /// The previous page content (the previous page)
        ///</summary>
        public object PreviousContent { get; set; }

        ///<summary>
        /// The current page content
        ///</summary>
        public object OriginalContent { get; set; }

        ///<summary>
        /// Get the inner navigation frame (of the first or second page type) if it's available
        ///</summary>
        public SimpleNavigationFrame CurrentInner
        {
            get
            {
                // Content may be either hosted page type, or something else such as a
                // TransitionPage, in which case there is no inner frame and null is returned.
                DynamicPage p = this.Content as DynamicPage;
                DynamicPage2 p2 = this.Content as DynamicPage2;

                if (p != null)
                    return p.Inner;
                else if (p2 != null)
                    return p2.Inner;
                else
                    return null;
            }
        }


        ///<summary>
        /// Get the inner's meta data
        ///</summary>
        public XElement Meta
        {
            get 
            {
                // Returns null while no inner frame exists, so callers such as ComputeNextPage
                // receive whatever TopicMetaData makes of a null element.
                SimpleNavigationFrame frame = this.CurrentInner;
                if (frame != null)
                    return frame.Meta;
                else
                    return null;
            }
        }

        /// <summary>
        /// Holds the property values a control had before HighlightControl changed them, keyed by
        /// the object's hash code followed by the property name (e.g. hash 4711 and "BorderBrush"
        /// give "4711BorderBrush"), so a later restore call can put them back.
        /// </summary>
        Dictionary<string, object> _mPropertyStore = new Dictionary<string, object>();

        ///<summary>
        /// a custom frame for the entire app that supports page transitions, navigation, and automated post back of control values
        ///</summary>
        public CustomFrame()
        {
            EnableTransitions = true;
            this.Name = "ContentFrame"; //needed for navigation to work
            // A fresh UriMapper with no mappings is installed; CustomFrame_Navigating rewrites
            // every URI itself.
            this.UriMapper = new UriMapper();
            // Both handlers drive the page life cycle: Navigating saves and validates the page
            // being left, and Navigated wires up the page that arrives.
            this.Navigating += new NavigatingCancelEventHandler(CustomFrame_Navigating);
            this.Navigated += new NavigatedEventHandler(CustomFrame_Navigated);
        }

        ///<summary>
        /// Save user settings
        ///</summary>
        public void SaveSettings()
        {
            // Does nothing when the content has no inner frame, e.g. while a TransitionPage is
            // shown.
            SimpleNavigationFrame inner = this.CurrentInner;

            if (inner != null)
            {
                // Persists the current control values under the inner frame's URL so
                // TraverseControls can restore them when the page is shown again.
                TraverseControls(inner.CurrentUrl, inner.Body, true);
                // Detaches the page being left so its later inner navigations no longer update
                // this frame; CustomFrame_Navigating re-attaches it if validation keeps the user
                // on the page.
                inner.Navigated -= new EventHandler(Inner_Navigated);
                if (CurrentInput != null)
                    inner.Body.SaveInput(CurrentInput);
            }
        }

        void CustomFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Values are saved before validation, so even a page that fails validation has its
            // entries stored.
            SimpleNavigationFrame inner = this.CurrentInner;
            SaveSettings();

            if (inner != null)
            {
                // On a failed validation the handler detached by SaveSettings is attached again
                // and the navigation is cancelled, leaving the user on the same page.
                if (!ValidateControls(inner))
                {
                    inner.Navigated += new EventHandler(Inner_Navigated);
                    e.Cancel = true;
                    return;
                }
                // The page is being left, so its toggle buttons stop triggering ComputeNextPage.
                HookupControls(inner, true);
            }

            // URIs built by Navigate(IUrl) start with this assembly prefix, so when a rerouted
            // navigation comes back through this handler it passes unchanged.
            if (e.Uri.ToString().StartsWith("/BELRIDOR.WebAppLibrary;"))
            {
                // This is the new "slide" of a transition we're showing, navigate normally
            }
            else
            {
                e.Cancel = true; // cancel the underlying UriMapper navigation

                string s = e.Uri.ToString();
                // Any other URI is treated as an app URL: the leading slash is dropped (e.g.
                // "/Topics/Intro" becomes "Topics/Intro") and it is re-issued through
                // Navigate(IUrl), which wraps it in a page URI.
                if (s[0] == '/')
                    s = s.Substring(1);
                Navigate(new Url(s));
            }
        }

        void CustomFrame_Navigated(object sender, NavigationEventArgs e)
        {
            SimpleNavigationFrame inner = this.CurrentInner;

            if (inner != null)
            {
                // The new page's inner frame reports its own navigations to Inner_Navigated, which
                // does the per-page setup.
                inner.Navigated += new EventHandler(Inner_Navigated);
            }
        }

        void Inner_Navigated(object sender, EventArgs e)
        {
            SimpleNavigationFrame inner = sender as SimpleNavigationFrame;
            // Shifts the current page and URL into the previous slots before recording the new
            // ones; the transition check below compares these pairs.
            this.PreviousContent = this.OriginalContent;
            this.PreviousUrl = this.CurrentUrl;
            this.CurrentUrl = inner.CurrentUrl;
            this.OriginalContent = this.Content;


            // Attaches tb_Checked to every toggle button on the new page so a checked choice can
            // set the computed next topic.
            HookupControls(inner, false);
            if (this.Content != null && inner.CurrentUrl != null)
            {
                // Loads previously saved values for this URL into the page's controls.
                TraverseControls(inner.CurrentUrl, inner.Body, false);
            }
            
            if (InnerNavigated != null)
            {
                InnerNavigated(this, e);
            }

            // The transition is chosen anew for each page: DefaultTransition if set, otherwise
            // whatever AnimationFactory.TryCreate derives from the new content.
            this.UsedTransition = null;
 
            if (UsedTransition == null)
            {
                this.UsedTransition = this.DefaultTransition;
            }

            if (this.UsedTransition == null)
            {
                this.UsedTransition = AnimationFactory.TryCreate(this.Content);
            }

            if (EnableTransitions && UsedTransition != null)
            {
                // A transition is prepared only when a real page replaces a different earlier
                // page; the alternating page types in Navigate(IUrl) make OriginalContent differ
                // from PreviousContent on each move.
                if (!(this.Content is TransitionPage) && 
                    this.OriginalContent != this.PreviousContent && 
                    this.PreviousContent != null && 
                    this.Content != null)
                {
                    UsedTransition.PrepareTransition(this, this.PreviousContent, this.Content);
                }
                else if (this.Content is TransitionPage)
                {
                    // When the content is the TransitionPage itself, the prepared transition is
                    // started.
                    UsedTransition.BeginTransition();
                }
            }
        }

        /// <summary>
        /// Navigates to a specified app relative URL
        /// </summary>
        /// <param name="url">the app relative URL to navigate to</param>
        /// <returns>true if the navigation succeeds, false otherwise</returns>
        public bool Navigate(IUrl url)
        {
            Uri uri = url.ToSystemUri();
            
            if (url.IsRelative)
            {
                uri = new Uri("/" + uri.ToString(), UriKind.Relative);
            }

            // Picks the page type opposite to the one shown: if the current source is
            // DynamicPage.xaml, DynamicPage2 is used, otherwise DynamicPage, so consecutive pages
            // are never the same instance.
            string pageName = "DynamicPage";
            if (this.CurrentSource != null && this.CurrentSource.ToString().Contains("DynamicPage.xaml"))
            {
                pageName = "DynamicPage2";
            }

            // The app URL is escaped and carried in the fragment, e.g. "Topics/Intro" on
            // DynamicPage2 gives ".../DynamicPage2.xaml#topic=Topics%2FIntro"; the assembly prefix
            // lets CustomFrame_Navigating pass it through.
            string s = "/BELRIDOR.WebAppLibrary;component/ControlsNotShared/{0}.xaml#topic={1}".Fmt(pageName, Uri.EscapeDataString(url.ToString()));
            uri = new Uri(s, UriKind.Relative);


            return Navigate(uri);
        }

        /// <summary>
        /// Navigates to a specified app relative URL or to a specified content object
        /// </summary>
        /// <param name="content">either a uri or an object to host on the page</param>
        /// <returns>true if the navigation succeeds, false otherwise</returns>
        public bool Navigate(object content)
        {
            // Uris go to the base frame navigation and IUrls to the URL overload; any other object
            // is shown directly as content.
            if (content is Uri)
                return base.Navigate(content as Uri);
            else if (content is IUrl)
                return Navigate(content as IUrl);
            else
            {
                TransitionPage tp = this.Content as TransitionPage;
                TransitionPage next = content as TransitionPage;

                // When leaving a TransitionPage, the element shown on its next slide is moved into
                // the new page's body. It is detached from the slide first, because a Silverlight
                // element can have only one parent at a time.
                if (tp != null)
                {
                    if (content is DynamicPage2)
                    {
                        DynamicPage2 dp = content as DynamicPage2;
                        UIElement el = tp.NextSlide.InnerContent;
                        tp.NextSlide.InnerContent = null;
                        dp.Inner.Body.Content = el;
                    }
                    else if (content is DynamicPage)
                    {
                        DynamicPage dp = content as DynamicPage;
                        UIElement el = tp.NextSlide.InnerContent;
                        tp.NextSlide.InnerContent = null;
                        dp.Inner.Body.Content = el;
                    }
                }
                this.Content = content;

                // Showing a TransitionPage starts the transition already chosen in UsedTransition.
                if (next != null)
                {
                    UsedTransition.BeginTransition();
                }

                // Direct content assignment always reports success.
                return true;
            }
        }







        private string GetName(FrameworkElement el)
        {
            // The key for a control is taken from its Name, then from the text of a TextBlock it
            // contains, then from its "Question" extended property, and is finally passed through
            // SyncPath.GetSafeName.
            string name = el.Name;

            if (name.IsNull())
            {
                ContentControl cc = el as ContentControl;
                if (cc != null)
                {
                    if (cc.Content is TextBlock)
                    {
                        name = (cc.Content as TextBlock).Text;
                    }
                }
            }

            if (name.IsNull())
                name = el.GetExtendedProperty("Question");

            return SyncPath.GetSafeName(name);
        }

        public bool ValidateControls()
        {
            // With no inner frame there is nothing to check, so the page counts as valid.
            SimpleNavigationFrame inner = this.CurrentInner;

            if (inner == null)
                return true;

            return ValidateControls(inner);
        }

        protected bool ValidateControls(FrameworkElement root)
        {
            // Radio groups are checked first. An unanswered group blocks navigation only if all
            // its members are mandatory; the loop stops at the first optional member and treats
            // the group as optional.
            foreach (var groupName in root.EnumerateGroupNames())
            {
                object checkedItem = root.GetGroupValue(groupName);
                if (checkedItem == null) // none of the items in this group is checked
                {
                    bool mandatory = true;
                    foreach (RadioButton c in root.EnumerateGroupMembers(groupName))
                    {
                        if (!GetMandatory(c))
                        {
                            mandatory = false;
                            break;
                        }

                        // Members are highlighted while the group is being checked, before it is
                        // known whether the group is mandatory.
                        HighlightControl(c, false);
                    }
                    if (!mandatory)
                        continue;
                    this.ShowAlert("Please select a value for the highlighted controls");
                    return false;
                }
                else
                {
                    // An answered group has the highlight removed from all its members.
                    foreach (RadioButton c in root.EnumerateGroupMembers(groupName))
                    {
                        HighlightControl(c, true);
                    }
                }
            }

            // Each remaining named control is checked by type. The method returns false at the
            // first missing mandatory value after highlighting that control, and clears the
            // highlight on any control that has a value.
            foreach (Control c in root.EnumerateLogicalDecendents<Control>())
            {
                // Controls without a usable name cannot hold a saved value and are skipped.
                string s = GetName(c);
                if (s.IsNull())
                    continue;

                ToggleButton tb = c as ToggleButton;
                if (tb != null)
                {
                    // A null IsChecked means the toggle has no value yet.
                    if (tb.IsChecked == null)
                    {
                        if (!GetMandatory(tb))
                            continue;
                        HighlightControl(tb, false);
                        this.ShowAlert("Please select a value for the highlighted control");
                        return false;
                    }
                    else
                    {
                        HighlightControl(tb, true);
                    }
                }
                else
                {
                    ComboBox cb = c as ComboBox;
                    if (cb != null)
                    {
                        if (cb.SelectedItem == null)
                        {
                            if (!GetMandatory(cb))
                                continue;
                            HighlightControl(cb, false);
                            this.ShowAlert("Please select a value for the highlighted control");
                            return false;
                        }
                        else
                        {
                            HighlightControl(cb, true);
                        }
                    }
                    else
                    {
                        ListBox lb = c as ListBox;
                        if (lb != null)
                        {
                            if (lb.SelectedItem == null)
                            {
                                if (!GetMandatory(lb))
                                    continue;
                                HighlightControl(lb, false);
                                this.ShowAlert("Please select a value for the highlighted control");
                                return false;
                            }
                            else
                            {
                                HighlightControl(lb, true);
                            }
                        }
                        else
                        {
                            TextBox tbx = c as TextBox;
                            if (tbx != null)
                            {
                                // IsNull on the text decides whether a text box counts as empty.
                                if (tbx.Text.IsNull())
                                {
                                    if (!GetMandatory(tbx))
                                        continue;
                                    HighlightControl(tbx, false);
                                    this.ShowAlert("Please enter a value for the highlighted control");
                                    return false;
                                }
                                else
                                {
                                    HighlightControl(tbx, true);
                                }
                            }
                            else
                            {
                                // Other control types carry no validation rule.
                                continue;
                            }
                        }
                    }
                }
             }
            return true;
        }

        protected bool GetMandatory(Control c)
        {
            // An explicit "Mandatory" property wins and is read as a boolean, defaulting to false
            // when it cannot be parsed.
            string val = c.GetExtendedProperty("Mandatory");

            if (!val.IsNull())
            {
                return Value.GetBoolValue(val, false);
            }
            else
            {
                val = c.GetExtendedProperty("Question");

                if (!val.IsNull())
                {
                    // Otherwise a question marked with a leading "* " counts as mandatory, e.g. "*
                    // Your age" gives true and "Your age" gives false; with neither property the
                    // control is optional.
                    return val.StartsWith("* ");
                }
                else
                    return false;
            }
        }



        protected void SaveControlValue(DependencyObject c, string prop, bool restore)
        {
            // The key combines the object's hash code with the property path, so each object and
            // property pair has one slot in _mPropertyStore.
            string key = c.GetHashCode() + prop;
            object v;

            if (restore)
            {
                v = null;
                // Restoring writes back only values that were captured earlier; a key with no
                // stored value leaves the property unchanged.
                if (_mPropertyStore.TryGetValue(key, out v))
                    PropertyBag.SetObjectSyncPath(c, new SyncPath(prop), v);
            }
            else
            {
                v = PropertyBag.LookupObjectSyncPath(c, new SyncPath(prop));
                _mPropertyStore[key] = v;
            }
        }
        protected void HighlightControl(Control cb, bool restore)
        {
            // Text boxes and selectors get a 2 px red border; their original brush and thickness
            // are stored first so a restore call can put them back.
            if (cb is TextBox || cb is ComboBox || cb is ListBox)
            {
                SaveControlValue(cb, "BorderBrush", restore);
                SaveControlValue(cb, "BorderThickness", restore);

                if (!restore)
                {
                    cb.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    cb.BorderThickness = new Thickness(2.0);
                }
            }
            else
            {
                if (cb is RadioButton || cb is CheckBox)
                {
                    // For a radio button or check box in a matrix question, the question text is
                    // also marked. The code expects the control to sit in a StackPanel inside a
                    // Border in column 1 of a Grid, with the question's Border as the grid child
                    // just before it.
                    string questionTextId = cb.GetExtendedProperty("MatrixQuestion");
                    if (!questionTextId.IsNull())
                    {
                        StackPanel sp = cb.FindVisualAncestor<StackPanel>();
                        if (sp != null)
                        {
                            Border b = sp.Parent as Border;
                            if (b != null)
                            {
                                Grid g = b.Parent as Grid;
                                if (g != null)
                                {
                                    if (Grid.GetColumn(b) == 1)
                                    {
                                        int idx = g.Children.IndexOf(b);
                                        // The index must be above 0, so a Border that is the
                                        // grid's first child has no preceding question cell.
                                        if (idx > 0)
                                        {
                                            Border questionBorder = (Border)g.Children[idx - 1];
                                            foreach(TextBlock tb in questionBorder.EnumerateLogicalDecendents<TextBlock>())
                                            {
                                                // Each TextBlock's foreground is stored before it
                                                // turns red, so a restore call brings back its own
                                                // colour.
                                                SaveControlValue(tb, "Foreground", restore);

                                                if (!restore)
                                                {
                                                    tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The control's own foreground is not stored: a restore call sets it to black, not
                // to its earlier value.
                if (restore)
                {
                    cb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                }
                else
                    cb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
        }

        protected void TraverseControls(IUrl url, UIElement root, bool save)
        {
            // Reduces the URL to the part behind the root so the same page maps to the same
            // settings regardless of root.
            url = url.ToNoRoot();// string comparison will be made on the part of the url behind the root

            // Settings for a page are grouped under "Url" plus the hash code of the reduced URL,
            // so values are shared only by URLs with the same hash.
            string prefix = "Url" + url.GetHashCode().ToString();

            PersistentSettings s = new PersistentSettings(PersistentSettings.Shared, prefix);

            foreach (Control c in root.EnumerateLogicalDecendents<Control>())
            {
                string name = GetName(c);

                if (name.IsNull())
                    continue;

                // RadioButton is tested before ToggleButton because it derives from it. A group
                // stores the name of its checked button under the group name, and restoring checks
                // only the button whose name matches. E.g. saving group "Sex" with "Female"
                // checked stores Sex=Female, and restoring checks "Female" and unchecks "Male".
                RadioButton radio = c as RadioButton;
                if (radio != null)
                {
                    string groupName = radio.GroupName;
                    groupName = SyncPath.GetSafeName(groupName);
                    if (save)
                    {
                        // An unchecked radio writes nothing, so the group keeps the name of
                        // whichever member is checked.
                        if (radio.IsChecked.IsTrue())
                            s.Set(groupName, name);
                    }
                    else
                    {
                        radio.IsChecked = (name == s.GetString(groupName, ""));
                    }
                }
                else
                {
                    ToggleButton toggle = c as ToggleButton;

                    if (toggle != null)
                    {
                        if (save)
                            s.Set(name, toggle.IsChecked);
                        else
                            toggle.IsChecked = s.GetNullableBool(name);
                    }
                    else
                    {

                        TextBox textbox = c as TextBox;

                        if (textbox != null)
                        {
                            if (save)
                                s.Set(name, textbox.Text);
                            else
                                textbox.Text = s.GetString(name, "");
                        }
                        else
                        {
                            ListBox listbox = c as ListBox;
                            if (listbox != null)
                            {
                                // ListBox is tested before the general Selector case because it
                                // derives from Selector and stores all its selected indices, not
                                // just one.
                                if (save)
                                    s.Set(name, listbox.SaveSelectedIndeces());
                                else
                                    listbox.LoadSelectedIndeces(s.GetString(name, ""));
                            }
                            else
                            {
                                Selector combobox = c as Selector;

                                if (combobox != null)
                                {
                                    if (save)
                                    {
                                        s.Set(name, combobox.SelectedIndex);
                                    }
                                    else
                                    {
                                        // A stored index of -1 (or none) leaves the current
                                        // selection untouched.
                                        int idx = s.GetInt(name, -1);
                                        if (idx >= 0)
                                            combobox.SelectedIndex = idx;
                                    }
                                }
                                else
                                {
                                    // Sliders and other RangeBase controls restore only a value
                                    // inside their current Minimum to Maximum range, e.g. a saved
                                    // 15 is ignored when the range is 0 to 10.
                                    RangeBase range = c as RangeBase;
                                    if (range != null)
                                    {
                                        if (save)
                                        {
                                            s.Set(name, range.Value);
                                        }
                                        else
                                        {
                                            double? v = s.GetDouble(name);

                                            if (v != null && v.Value >= range.Minimum && v.Value <= range.Maximum)
                                                range.Value = v.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds or removes tb_Checked on every toggle button under root. CustomFrame_Navigating
        /// removes it when leaving a page and Inner_Navigated adds it when a page arrives, so each
        /// page is subscribed only while it is shown.
        /// </summary>
        protected void HookupControls(UIElement root, bool unhook)
        {
            foreach (Control c in root.EnumerateLogicalDecendents<Control>())
            {
                ToggleButton tb = c as ToggleButton;

                if (tb != null)
                {
                    if (unhook)
                        tb.Checked -= new RoutedEventHandler(tb_Checked);
                    else
                        tb.Checked += new RoutedEventHandler(tb_Checked);
                }
            }
        }



        void tb_Checked(object sender, RoutedEventArgs e)
        {
            // Each time a toggle becomes checked, the next topic is worked out again from all
            // current choices.
            ComputeNextPage();
        }

        protected void ComputeNextPage()
        {
            // The computed topic is cleared first, then every checked toggle with a "NextPageLink"
            // overwrites it. The last one in enumeration order wins, and no checked link leaves it
            // null.
            TopicMetaData m = new TopicMetaData(Meta);
            m.ComputedNextTopic = null;
            foreach (Control c in CurrentInner.EnumerateLogicalDecendents<Control>())
            {
                ToggleButton tb = c as ToggleButton;

                if (tb != null)
                {
                    if (tb.IsChecked.IsTrue())
                    {
                        string nextTopic = tb.GetExtendedProperty("NextPageLink");
                        if (!nextTopic.IsNull())
                        {
                            m.ComputedNextTopic = new Url(nextTopic);
                        }
                    }
                }
            }
        }
    }
}
