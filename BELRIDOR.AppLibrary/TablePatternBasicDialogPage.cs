using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Property page of a table pattern in the resource editor: lists the groups of one part of the
    /// pattern (the body rows on this page, the other parts on its subclasses) and edits the selected group.
    /// </summary>
    public class TablePatternBasicDialogPage : DialogPage<TablePatternBasicPageContent>
    {
        /// <summary>
        /// The part of the pattern whose groups the page shows
        /// </summary>
        public enum ViewType
        {
            Rows,
            Columns,
            BodyColumns,
            Header,
            Footer
        }

        ViewType _mCurrentViewType;

        public ViewType CurrentViewType
        {
            get { return _mCurrentViewType; }
            set
            {
                _mCurrentViewType = value;
                // The title follows the view type, so each subclass that sets a view gets its own
                // title.
                Title = value.ToString().CamelToUIString();
            }
        }

        /// <summary>
        /// The resource editor entry of the pattern
        /// </summary>
        public ResourceEditorItem ResourceEditorItem { get; set; }

        public DataGridView GroupTable { get; private set; }

        TablePattern _mLoadedPattern;
        TablePatternGroup _mBagGroup;
        PropertyBag _mGroupBag;

        public TablePatternBasicDialogPage()
            : base()
        {
            // Rows is the default; subclasses switch the view after this constructor has run.
            CurrentViewType = ViewType.Rows;
            EnableOperations = true;
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            Content.sync_TextAlignment.ItemsSource = new TextAlignmentUIValueCollection(true, true);
            // Length choices run from 0 to 10; a length of 0 makes a group cover nothing.
            for (int i = 0; i <= 10; i++)
                Content.sync_Length.AddComboBoxItem(i.ToString(), i);

            GroupTable = new DataGridView();
            GroupTable.AddColumn("Length", "Length");
            Content._mTable.Children.Add(GroupTable);
        }

        /// <summary>
        /// The default case also serves ViewType.Rows.
        /// </summary>
        protected List<TablePatternGroup> GetGroups(TablePattern pattern)
        {
            switch (CurrentViewType)
            {
                case ViewType.Columns:
                    return pattern.Columns;
                case ViewType.BodyColumns:
                    return pattern.BodyColumns;
                case ViewType.Header:
                    return pattern.Header;
                case ViewType.Footer:
                    return pattern.Footer;
                default:
                    return pattern.Rows;
            }
        }

        /// <summary>
        /// Lists the groups of the pattern and loads the controls from the selected group.
        /// </summary>
        protected override void InitialLoadFromBag()
        {
            TablePattern pattern = ResourceEditorItem == null ? null : ResourceEditorItem.TablePattern;
            // The group list is rebuilt only for a different pattern, so the selection survives
            // reloads of the same pattern.
            if (pattern != _mLoadedPattern)
            {
                _mLoadedPattern = pattern;
                GroupTable.ItemsSource = pattern == null ? null : GetGroups(pattern);
                if (GroupTable.Items.Count > 0)
                    GroupTable.SelectedIndex = 0;
            }

            TablePatternGroup group = GroupTable.SelectedItem as TablePatternGroup;
            // One bag per selected group, reused while that group stays selected.
            if (group != _mBagGroup)
            {
                _mBagGroup = group;
                _mGroupBag = group == null ? null : new PropertyBag(group);
            }
            PropertyBag = _mGroupBag;
            // With no group selected, the controls are disabled and the bag is null.
            Content._mControls.IsEnabled = group != null;

            base.InitialLoadFromBag();
        }

        protected override bool OnSelectedItemChanged(object c)
        {
            // A selection change in the group table reloads the controls and does not go to the
            // base handler.
            if (c == GroupTable)
            {
                ReloadFromBag();
                return true;
            }
            return base.OnSelectedItemChanged(c);
        }
    }
}
