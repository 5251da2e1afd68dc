/*
 * Shows the "Sections" page of report settings for the calling AnalyticsEditor's analytics file.
 * On the first load from the property bag it reloads four UI syncables. When the file has a
 * ReportSheet, each checkbox bound under XmlFile/IncludeSection is enabled only if the same
 * setting is true in the report sheet's own analytics file.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
  {
  public class ReportSettingsDialogPage 
  : DialogPageWithCaller<ReportSettingsPageContent, AnalyticsEditor>
    {
    public ReportSettingsDialogPage(AnalyticsEditor ed)
    : base(ed)
      {
      Title                     = "Sections";
      EnableOperations          = true;
      EnableAutoUpdateDependentControls = false;

      InitializeComponent();
      }

    /// <summary>
    /// Once set, the checkbox pass runs on every later load. If ReportSheet is null by then, is_en
    /// stays true and every section box is enabled again.
    /// </summary>
    private bool  _mDidDisable;

    protected 
    override 
    void 
    InitializeComponent1()
      {
      base.InitializeComponent1();
      }


    protected 
    override 
    void
    InitialLoadFromBag()
      {
      base.InitialLoadFromBag();

      ReloadSyncable("XmlFile/UIPages");
      ReloadSyncable("XmlFile/UIRegions");
      ReloadSyncable("XmlFile/UITime");
      ReloadSyncable("XmlFile/UISources");

      if (Caller.AnalyticsFile.ReportSheet != null || _mDidDisable)
        {
        _mDidDisable = true;
        foreach (CheckBox cb in this.EnumerateLogicalDecendents<CheckBox>())
          {
          SyncPath p = cb.GetSyncPath();
          if (p.ToString().StartsWith("XmlFile/IncludeSection"))
            {
            // The path with its first element removed by PopLeft is looked up against the report
            // sheet's analytics file, not against the property bag's own object.
            SyncPath p1     = p.PopLeft();
            bool     is_en  = true;

            if (Caller.AnalyticsFile.ReportSheet != null)
              {
              var a = PropertyBag.LookupObjectSyncPath(Caller.AnalyticsFile.ReportSheet.AnalyticsFile, p1);
              is_en = a.GetBoolValue();
              }

            cb.IsEnabled  = is_en;
            }
          }
        }
      }

    public
    override
    bool
    ValidateInput()
      {
      return base.ValidateInput();
      }


    protected
    override
    void
    CheckRefreshStatus()
      {
      base.CheckRefreshStatus();
      }

    public
    override
    bool
    OnCommand(CommandContext cc)
      {
      return base.OnCommand(cc);
      }
    }
  }
