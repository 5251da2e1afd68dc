/*
 * Runs a batch test from this dialog. When OK is pressed, ValidateInput reads the check boxes into
 * sets of option values and clones the caller's analytics file. A background thread then composes
 * one report for each combination of report type, date range, split method, observation count,
 * granularity, statistics and the ROS/ROP/ROW flags. Each report is written with its saved source
 * file into a per-run folder, and progress and the current setup are shown through the dispatcher.
 * At the end the log is written into that folder, the folder is passed to UM.TrySendFile and the
 * dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Timers;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	/// <summary>
	/// The page's Content supplies the option check boxes, the log and the progress display. Caller
	/// supplies the analytics file, data feed, current URL and report composer.
	/// </summary>
	public class RunBatchTestDialogPage : DialogPageWithCaller<RunBatchTestPageContent, AnalyticsEditor>
	{
		public	RunBatchTestDialogPage():base()
		{
			Title = "Batch Test".Ellipses();
			DialogTitle = Title;
			StartupSize = new Size (735, 544);
			// Pressing the OK button runs ValidateInput, which starts the test rather than closing
			// the dialog.
			DialogOkCaption = "Start the test";

			EnableScrollViewer = false;
				
			InitializeComponent();
		}


		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			// Console progress is reported to the content's progress control.
			ConsoleProgressBar = Content._mProgress;
			
			// With these defaults the observation and date lists each start with one entry, the
			// file's own values. If both boxes are cleared, the nested loops below have nothing to
			// iterate and no report is composed.
			Content._mPreset_Obs.IsChecked = true;
			Content._mPresetDates.IsChecked = true;
		}


		public override void LoadFromBackend()
		{
			base.LoadFromBackend();
		}


		/// <summary>
		/// Returns false so the dialog stays open while the background thread runs. The thread
		/// closes the dialog itself through CloseWithResult once every combination has been tried.
		/// </summary>
		public override bool ValidateInput ()
		{
			// The OK button is disabled just below when a run starts. While it is disabled, the
			// method returns true and starts no second run.
			if (!Dialog.OkButton.IsEnabled)
				return true;

			// lock controls
			
			Dialog.OkButton.IsEnabled = false;
			Content.Switches.IsEnabled = false;
			Content.Progress.Visibility = Visibility.Visible;
			
			// prepare the file
			
			var	file = (WebAnalyticsFile) Caller.AnalyticsFile.Clone();
			
			// The loops overwrite many properties of this copy, so the copy, not
			// Caller.AnalyticsFile, is the object they change.
			file.IncludeReportParameters = true;
			file.ContinueOnErrors = false;

			// get report types

			var	allReports = Content._mAllReportTypes.IsChecked.IsTrue ();
			var	allSplits = Content._mAllSplits.IsChecked.IsTrue();
			var	allROP = Content._mROP.IsChecked.IsTrue();
			var	allROW = Content._mROW.IsChecked.IsTrue();
			var	allROS = Content._mROS.IsChecked.IsTrue();
			var	allGran = Content._mAllGran.IsChecked.IsTrue();
			var allStats = Content._mStats.IsChecked.IsTrue();
			var clean = Content._mClean.IsChecked.IsTrue();

			// get nth

			var	obs = new List<int> ();

			// The Contains checks keep each observation count once. For example, a preset of 100
			// with the 100 box also checked gives the list [100], not [100, 100].
			if (Content._mPreset_Obs.IsChecked.IsTrue () && !obs.Contains (file.NumberOfObservations))
				obs.Add (file.NumberOfObservations);
			if (Content._m50_Obs.IsChecked.IsTrue () && !obs.Contains (50))
				obs.Add (50);
			if (Content._m100_Obs.IsChecked.IsTrue () && !obs.Contains (100))
				obs.Add (100);
			if (Content._m500_Obs.IsChecked.IsTrue () && !obs.Contains (500))
				obs.Add (500);
			if (Content._m1000_Obs.IsChecked.IsTrue () && !obs.Contains (1000))
				obs.Add (1000);

			// get dates
			
			var	dates = new List <DateRange> ();
			
			// Only the preset range goes through a Contains check. The fixed ranges are appended
			// as they are, one per checked box.
			if (Content._mPresetDates.IsChecked.IsTrue () && !dates.Contains (file.DateRange))
				dates.Add (file.DateRange);
			if (Content._mLast7.IsChecked.IsTrue ())
				dates.Add (DateRange.Last_7_Days);
			if (Content._mLast30.IsChecked.IsTrue ())
				dates.Add (DateRange.Last_30_Days);
			if (Content._mLast90.IsChecked.IsTrue ())
				dates.Add (DateRange.Last_90_Days);
			if (Content._mYearToDate.IsChecked.IsTrue ())
				dates.Add (DateRange.Year_To_Date);
			
			// prepare the output
			
			var	folder = Url.UserDocumentsCompanyPath.AddFolder ("BatchTests");
			
			// The output path is the documents folder, then BatchTests, then the document name (or
			// "Untitled" when there is no current URL), then a folder named from the current time.
			// That last level gives each run its own folder.
			var	name = "Untitled";
			if (Caller.CurrentUrl != null)
				name = Caller.CurrentUrl.NameWithoutExtension;
			
			folder = folder.AddFolder (name);
			folder = folder.AddFolder (DateTime.Now.ToString ().ToFileName ());
			
			FileSystem.Default.CreateFolder (folder);
			
			// The background delegate captures and increments this, so it counts only reports that
			// composed without throwing.
			var	count = 0;
			
			// work on thread
			
			StartBackgroundThread (delegate 
			{
				// start execution context
				
				var	c = new ExecContext (this);
				
				// The log, progress bar and status bar of the execution context all report to this
				// page.
				c.PresetLog = Content._mLog;
				c.PresetProgressBar = this;
				c.PresetStatusBar = this;
				
				c.EnableTracing = true;
				
				var	start = DateTime.Now;
				
				c.LogStandardLine ("Batch test started: {0}", start.ToLongTimeString ());
				c.LogStandardLine ("------------------------------");
				
				// When cleaning is chosen, the feed's cache folder is deleted and its ChangeCount
				// raised before any report is composed.
				if (clean)
				{
					c.LogStandardLine ("Cleaning data table cache".Ellipses ());

					FileSystem.Default.DeleteFolder (Caller.DataFeed.GetCacheFolder (Caller.DataFeed.CacheId));
					
					Caller.DataFeed.ChangeCount++;
				}
				
				// Each enum loop compares against the file's current value before assigning it.
				// With its flag off, only the matching value passes, and assigning that value
				// leaves the file unchanged.
				foreach (ReportType reportType in Enum.GetValues (typeof (ReportType)))
				{
					if (!allReports && reportType != file.ReportType)
						continue;
					
					c.LogStandardLine ("Report type: {0}", ((UIValueCollection) new ReportTypeUIValueCollection ()).ToUI (reportType).Ellipses ());
					c.LogStandardLine ("------------------------------");
					
					file.ReportType = reportType;
					
					foreach (var range in dates)
					{
						c.LogStandardLine ("Date range: {0}", range);
						c.LogStandardLine ("------------------------------");
						
						file.DateRange = range;
				
						// SplitOnSite and SplitOnDemoSite are always skipped. SplitOnFeed is
						// skipped when the file has no split feed.
						foreach (SplitMethod splitMethod in Enum.GetValues (typeof (SplitMethod)))
						{
							if (!allSplits && splitMethod != file.SplitMethod)
								continue;
							
							// there must be a page 'set'
							if (splitMethod == SplitMethod.SplitOnSite)
							{
								c.LogStandardLine ("Skipping Split On Site...");
								continue;
							}
							
							if (splitMethod == SplitMethod.SplitOnDemoSite)
							{
								c.LogStandardLine ("Skipping Split On DemoSite...");
								continue;
							}
							
							// need splitfeed
							if (splitMethod == SplitMethod.SplitOnFeed && file.SplitFeed == null)
							{
								c.LogStandardLine ("Skipping Split On Feed (no split feed is set)...");
								continue;
							}
							
							c.LogStandardLine ("Split: {0}", ((UIValueCollection) new SplitMethodUIValueCollection ()).ToUI (splitMethod).Ellipses ());
							c.LogStandardLine ("------------------------------");
							
							file.SplitMethod = splitMethod;
							
							foreach (var n in obs)
							{
								c.LogStandardLine (String.Format ("Number of observations: {0}", n).Ellipses ());
								c.LogStandardLine ("------------------------------");

								file.NumberOfObservations = n;
								file.NumberOfObservations = n;
						
								foreach (GranularityType granularityType in Enum.GetValues (typeof (GranularityType)))
								{
									if (!allGran && granularityType != file.GranularityType)
										continue;
									
									c.LogStandardLine (String.Format ("Granularity: {0}", granularityType).Ellipses ());
									c.LogStandardLine ("------------------------------");
									
									file.GranularityType = granularityType;
									
									// The two-value loops try true and then false. With the flag
									// off, only the value equal to the file's current setting
									// runs.
									foreach (var stats in new [] {true, false})
									{
										if (!allStats && file.ApplyStatistics != stats)
											continue;
										
										c.LogStandardLine ("Include Statistics: {0}", stats);
										c.LogStandardLine ("------------------------------");
										
										file.ApplyStatistics = stats;
										
										// These date checks use the file's computed spans after
										// every option above has been applied. Only this
										// combination is skipped, not the rest of the run.
										if (file.ComputedDateSpan.Start > file.ComputedDateSpan.End)
										{
											c.LogStandardLine ("Skipping this date range - invalid start/end dates: {0}", file.ComputedDateSpan);
											c.LogStandardLine ("------------------------------");
											continue;
										}
										
										if (file.PrimaryComputedDateSpan == null && file.HasTimeSplit)
										{
											c.LogStandardLine ("Skipping this date range - incompatible split date: {0}", file.ComputedSplitSpan);
											c.LogStandardLine ("------------------------------");
											continue;
										}
										
										
										// This loop has one value, so bInfo is always true and
										// every tag and setup line includes the INFO part.
										foreach (var bInfo in new [] {true})
										{
											foreach (var bROS in new [] {true, false})
											{
												if (!allROS && file.IncludeROS != bROS)
													continue;
												
												c.LogStandardLine ("Include ROS: {0}", bROS);
												c.LogStandardLine ("------------------------------");
												
												file.IncludeROS = bROS;
												
												foreach (var bROP in new [] {true, false})
												{
													if (!allROP && file.IncludeROP != bROP)
														continue;
													
													c.LogStandardLine ("Include ROP: {0}", bROP);
													c.LogStandardLine ("------------------------------");
													
													file.IncludeROP = bROP;

													foreach (var bROW in new [] {true, false})
													{
														if (!allROW && file.IncludeROW != bROW)
															continue;
														
														c.LogStandardLine ("Include ROW: {0}", bROW);
														c.LogStandardLine ("------------------------------");
															
														file.IncludeROW = bROW;
							
														// Unset flags leave empty fields, so adjacent dashes
														// appear. For example, with name "Sales", only ROS
														// set, statistics off and 50 observations, the tag
														// has "--ROS--INFO-" in the middle and ends in
														// "-50obs".
														var	tag = String.Format ("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}obs", name, reportType, splitMethod, bROP ? "ROP" : "", bROW ? "ROW" : "", bROS ? "ROS" : "", stats ? "STATISTICS" : "", bInfo ? "INFO" : "", granularityType, range, n);
														
														// The [b] markers are read by SetFormat as bold text
														// when the line is shown in _mCurrentSetup.
														var	setupText = String.Format ("Current setup: [b]{0}[/b]", ((object) reportType).ToString ());
														setupText += ", " + String.Format ("[b]{0}[/b]", ((UIValueCollection) new DateRangeUIValueCollection ()).ToUI (range, ((object) range).ToString ()));
														setupText += ", " + String.Format ("[b]{0}[/b]", ((UIValueCollection) new SplitMethodUIValueCollection ()).ToUI (splitMethod));
														setupText += ", " + String.Format ("[b]{0}[/b]", granularityType);
														
														if (stats)
															setupText += ", [b]Statistics[/b]";
														
														if (bInfo)
															setupText += ", [b]Report Information[/b]";
														
														if (bROP)
															setupText += ", [b]ROP[/b]";
														
														if (bROW)
															setupText += ", [b]ROW[/b]";
														
														if (bROS)
															setupText += ", [b]ROS[/b]";
														
														if (bROS)
															setupText += String.Format (", [b]{0}[/b] observations", n);
														
														// The delegate runs on a background thread, so UI
														// elements are only touched through Invoke on the
														// dispatcher.
														c.Dispatcher.Invoke (delegate
														{
															Content._mCurrentSetup.Inlines.SetFormat (setupText);
														});
														
														// GenerateUniqueUrl keeps the new file from reusing
														// an existing name when two combinations produce the
														// same tag.
														var	url = folder.AddFile (tag, reportType.GetExtension ());
														
														// make the name unique
														url = FileSystem.Default.GenerateUniqueUrl (url);
														
														// create report composer
														
														using (var dp = Caller.CreateComposer (GenerationType.Batch, c, reportType, url, file))
														{
															// write the output

															var	composedFile = url.ToExtension (file.Extension);
															
															// The file settings are saved next to the report
															// before composing. If ComposeReport throws, the
															// catch block logs this saved source's path.
															file.Save (composedFile);
															
															try
															{
																// compose it
																
																dp.ComposeReport ();
																
																count++;
																
																// The elapsed time is measured from the start of the
																// whole batch, not from this report.
																var	span = (DateTime.Now - start);
																
																Dispatcher.Invoke (delegate
																{
																	Content._mTextProgress.Inlines.SetFormat (String.Format ("Number of reports generated: [b]{0}[/b]. Time elapsed: [b]{1}[/b].", count, span.ToPrettyString()));
																});
															}
															catch (Exception exception)
															{
																// A failure is logged with its message, source path
																// and stack trace. The loops then go on to the next
																// combination.
																c.LogStandardLine ("WARNING: Test failed: {0}", exception.Message);
																c.LogStandardLine ("Report source saved to: {0}", composedFile.ToFileSystemPath());
																c.LogStandardLine ("Stack Trace: {0}", exception.StackTrace);
																
																c.LogStandardLine ("Batch test aborted");
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}	
				}
				
				// end
				
				var	end = DateTime.Now;
				
				c.LogStandardLine ("Batch test ended: {0}", end.ToLongTimeString ());
				c.LogStandardLine ("Batch time: {0}", (end - start).ToPrettyString ());
				
				// The log is written into the run's own folder beside the reports.
				var	logtext = folder.AddFile ("_BatchLog.txt");
			
				Dispatcher.Invoke (delegate
				{
					// The log text belongs to a UI control, so it is read and written out inside
					// the dispatcher call, and then the folder is sent.
					var	textFinal = Content._mLog.Text.PatchNewlines ();
					FileSystem.Default.WriteUrl (textFinal, logtext);

					// send the file
					
					UM.TrySendFile (null, folder);
				
					// close the dialog
				
					Dialog.CloseWithResult (true);
				});
				
			});
			
			return false;
		}


		/// <summary>
		/// Adds nothing to the base refresh check.
		/// </summary>
		protected override void CheckRefreshStatus()
		{
			base.CheckRefreshStatus();
		}

        
        /// <summary>
        /// Passes every command to the base page unchanged.
        /// </summary>
        public override bool OnCommand (CommandContext cc)
        {
            return base.OnCommand (cc);
        }
	}
}
