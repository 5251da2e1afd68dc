/*
 * Three dialog pages for an analytics editor. SaveArchiveDialogPage turns OK into a long run on a
 * background thread: it clones the caller's analytics file and walks combinations of split method,
 * granularity, statistics and ROS/ROP/ROW flags. For each pass it composes a report whose data
 * feed writes into one shared DataArchive package in a temporary file. On the UI thread it then
 * saves the log, closes the package, moves it into an Archives folder and closes the dialog.
 * PickRegionDialogPage downloads geographic data in the background and fills four selectable
 * tables, reloading when the minimum-visits value changes. CreateStylesheetDialogPage checks a
 * name and asks before overwriting an existing stylesheet.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
	{
	/// <summary>
	/// Its ValidateInput starts the whole archive run and returns false, so the dialog is closed
	/// later by the background completion through Dialog.CloseWithResult rather than by the OK
	/// press itself.
	/// </summary>
	public class SaveArchiveDialogPage: DialogPageWithCaller<SaveArchivePageContent,AnalyticsEditor>
		{

		public SaveArchiveDialogPage()
			{
			Title="Save Archive".Ellipses();
			DialogTitle=Title;
			StartupSize=new Size{Width=735,Height=544};
			DialogOkCaption="Save Archive";
			EnableScrollViewer=false;
			InitializeComponent();
			}

		/// <summary>
		/// Checks the ROP, ROS, ROW, all-granularities, all-splits and statistics switches, so by
		/// default every combination is archived; the clean-cache switch is left as the content
		/// sets it.
		/// </summary>
		protected override void InitializeComponent1()
			{
			base.InitializeComponent1();
			ConsoleProgressBar=Content._mProgress;
			Content._mROP.IsChecked=true;
			Content._mROS.IsChecked=true;
			Content._mROW.IsChecked=true;
			Content._mAllGran.IsChecked=true;
			Content._mAllSplits.IsChecked=true;
			Content._mStats.IsChecked=true;
			}

		public override void LoadFromBackend()
			{
			base.LoadFromBackend();
			}

		public override bool ValidateInput()
			{
			// When OK is already disabled, as after a run has started below, the check returns
			// true without launching a second run.
			if(!Dialog.OkButton.IsEnabled)
				return true;
			
			// Locks the switches and shows the progress area before the settings are read, so they
			// can't change while passes are running.
			Dialog.OkButton.IsEnabled=false;
			Content.Switches.IsEnabled=false;
			Content.Progress.Visibility=Visibility.Visible;
			
			// The passes work on a clone, so setting DateRange, SplitMethod, granularity and the
			// include flags on each pass leaves the editor's open file untouched.
			WebAnalyticsFile file=(WebAnalyticsFile)Caller.AnalyticsFile.Clone();
			
			file.ContinueOnErrors=false;
			file.IncludeReportInformation=false;
			file.IncludeIntermediateTables=false;
			file.IncludeRawTables=false;
			file.IncludeExplanations=false;
			file.IncludeDescriptions=false;
			file.IncludeCharts=false;
			
			bool allSplits=Content._mAllSplits.IsChecked.IsTrue();
			bool allROP=Content._mROP.IsChecked.IsTrue();
			bool allROW=Content._mROW.IsChecked.IsTrue();
			bool allROS=Content._mROS.IsChecked.IsTrue();
			bool allGran=Content._mAllGran.IsChecked.IsTrue();
			bool allStats=Content._mStats.IsChecked.IsTrue();
			bool clean=Content._mClean.IsChecked.IsTrue();
			
			// Each list holds only the file's current value, so observations and date range each
			// give one loop pass and a factor of 1 in the total below.
			List<int> obs=new List<int>();
			if(!obs.Contains(file.NumberOfObservations))
				obs.Add(file.NumberOfObservations);
			
			List<DateRange> dates=new List<DateRange>();
			if(!dates.Contains(file.DateRange))
				dates.Add(file.DateRange);
			
			// The archive goes into Archives/<current document name>, or Archives/Untitled when
			// the editor has no current Url.
			IUrl folder=Url.UserDocumentsCompanyPath.AddFolder("Archives");
			
			string fileName="Untitled";
			if(Caller.CurrentUrl!=null)
				fileName=Caller.CurrentUrl.NameWithoutExtension;
			
			folder=folder.AddFolder(fileName);
			
			DateTime now=DateTime.Now;
			// The name joins the base name, the computed date span and the current time;
			// ToFileName makes the result usable as a file name. The same `now` later stamps the
			// log file, so both share one timestamp.
			string saveFileName=fileName+"_"+file.ComputedDateSpan.ToString()+"_"+now.ToString();
			saveFileName=saveFileName.ToFileName();
			
			FileSystem.Default.CreateFolder(folder);
			
			IUrl archive=folder.AddFile(saveFileName,FileExtensions.RalrarexAnalyticsArchive.DefaultExtension);
			// The package is built in a temporary file and moved to the archive path only after a
			// run with no failed pass.
			IUrl temparchive=FileSystem.Default.GenerateTemporary(archive.Extension);
			
			Content._mArchive.Text=archive.ToFileSystemPath();
			
			// Records which switches were chosen; it is added to the package just before the
			// package is closed.
			DataArchiveFile infofile=new DataArchiveFile();
			
			infofile.AllSplits=allSplits;
			infofile.ROP=allROP;
			infofile.ROW=allROW;
			infofile.ROS=allROS;
			infofile.AllGranularities=allGran;
			infofile.Statistics=allStats;
			
				{
				DataArchive afile=new DataArchive();
				// Registered in ThingsToDispose so the package object is disposed along with the
				// page.
				ThingsToDispose.Add(afile);
				
				afile.CreatePackage(temparchive);
				
				afile.AddAnalyticsFile(file);
				
				int count=0;
				
				List<SplitMethod> sms=new List<SplitMethod>();
				
				// Every split method except the two site splits is a candidate; with all-splits
				// off, only the file's current method is kept.
				foreach(SplitMethod sm in Enum.GetValues(typeof(SplitMethod)))
					{
					if(sm==SplitMethod.SplitOnSite || sm==SplitMethod.SplitOnDemoSite)
						continue;
						
					if(allSplits || sm==file.SplitMethod)
						sms.Add(sm);
					}
				
				// Product of the loop sizes, used only for the "of N" progress text. Example: 1
				// date range, 4 kept split methods, 1 observation count and all four double
				// switches on give 1*4*1*2*2*2*2 = 64.
				int total=
					dates.Count
					* sms.Count
					* obs.Count
					* (allStats?2:1)
					* (allROP?2:1)
					* (allROW?2:1)
					* (allROS?2:1);

				// The run uses its own ExecContext: log lines go to the _mLog box, while progress
				// and status go to this page.
				StartBackgroundThread(delegate()
					{
					ExecContext ec=new ExecContext(this);
					ec.PresetLog=Content._mLog;
					ec.PresetProgressBar=this;
					ec.PresetStatusBar=this;
					ec.EnableTracing=true;
					
					DateTime start=DateTime.Now;
					
					ec.LogStandardLine("Archive generation started: {0}",start.ToLongTimeString());
					ec.LogStandardLine("------------------------------");
					
					// Deletes the data feed's cache folder for its current CacheId and increments
					// the feed's ChangeCount before any pass runs.
					if(clean)
						{
						ec.LogStandardLine("Cleaning data table cache".Ellipses());
						FileSystem.Default.DeleteFolder(Caller.DataFeed.GetCacheFolder(Caller.DataFeed.CacheId));
						Caller.DataFeed.ChangeCount++;
						}
	
					// Every pass composes an Xaml report; its extension also names the throwaway
					// output Url below.
					ReportType rt=ReportType.Xaml;
					bool aborted=false;
					
					// Each loop sets its value on the shared clone before going deeper, so the
					// innermost pass sees the whole combination. The boolean loops try true and
					// then false. With their all-switch off, only the value equal to the file's
					// current setting runs; for example, statistics off and ApplyStatistics false
					// gives just the false pass.
					foreach(DateRange date in dates)
						{
						ec.LogStandardLine("Date range: {0}",date.ToString());
						ec.LogStandardLine("------------------------------");
						
						file.DateRange=date;
						
						foreach(SplitMethod sm in sms)
							{
							ec.LogStandardLine("Split: {0}",new SplitMethodUIValueCollection().ToUI(sm).Ellipses());
							ec.LogStandardLine("------------------------------");
							
							file.SplitMethod=sm;
							
							foreach(int ob in obs)
								{
								ec.LogStandardLine("Number of observations: {0}".Fmt(ob).Ellipses());
								ec.LogStandardLine("------------------------------");
								
								file.NumberOfObservations=ob;
								file.NumberOfObservations=ob;
								
								foreach(GranularityType granularity in Enum.GetValues(typeof(GranularityType)))
									{
									if(allGran || granularity==file.GranularityType)
										{
										ec.LogStandardLine("Granularity: {0}".Fmt(granularity).Ellipses());
										ec.LogStandardLine("------------------------------");										
										
										file.GranularityType=granularity;
										
										foreach(bool stats in new bool[]{true,false})
											{
											if(allStats || file.ApplyStatistics==stats)
												{
												ec.LogStandardLine("Include Statistics: {0}",stats);
												ec.LogStandardLine("------------------------------");
												
												file.ApplyStatistics=stats;
												
												// A reversed computed span cannot be composed;
												// continue moves on to the next statistics value,
												// skipping every ROS/ROP/ROW pass beneath it.
												if(file.ComputedDateSpan.Start>file.ComputedDateSpan.End)
													{
													ec.LogStandardLine("Skipping this date range - invalid start/end dates: {0}",file.ComputedDateSpan);
													ec.LogStandardLine("------------------------------");
													continue;
													}
		
												// A time split with no primary computed span is
												// skipped in the same way.
												if(file.PrimaryComputedDateSpan==null && file.HasTimeSplit==true)
													{
													ec.LogStandardLine("Skipping this date range - incompatible split date: {0}",file.ComputedSplitSpan);
													ec.LogStandardLine("------------------------------");
													continue;
													} 
													
												foreach(bool ros in new bool[]{true,false})
													{
													if(allROS || file.IncludeROS==ros)
														{
														ec.LogStandardLine("Include ROS: {0}",ros);
														ec.LogStandardLine("------------------------------");
														
														file.IncludeROS=ros;
													
														foreach(bool rop in new bool[]{true,false})
															{
															if(allROP || file.IncludeROP==rop)
																{
																ec.LogStandardLine("Include ROP: {0}",rop);
																ec.LogStandardLine("------------------------------");																
																
																file.IncludeROP=rop;
															
																foreach(bool row in new bool[]{true,false})
																	{
																	if(allROW || file.IncludeROW==row)
																		{
																		ec.LogStandardLine("Include ROW: {0}",row);
																		ec.LogStandardLine("------------------------------");																																																													
																		
																		file.IncludeROW=row;
																		
																		// Builds the bold-tagged summary for the current
																		// pass, joined with commas. Example: no split,
																		// statistics on and only ROS gives the granularity
																		// name, Statistics and ROS, each in [b] tags, after
																		// "Current pass: 1 of 64: ".
																		string setupText="";
																		
																		if(sm!=SplitMethod.NoSplit)
																			{
																			if(setupText.Length>0) setupText+=", ";
																			setupText+="[b]Split on {0}[/b]".Fmt(new SplitMethodUIValueCollection().ToUI(sm));
																			}
																		
																		if(setupText.Length>0) setupText+=", ";
																		setupText+="[b]{0}[/b]".Fmt(granularity);
																		
																		if(stats) 
																			{
																			if(setupText.Length>0) setupText+=", ";
																			setupText+="[b]Statistics[/b]";
																			}
																		
																		if(rop)
																			{
																			if(setupText.Length>0) setupText+=", ";
																			setupText+="[b]ROP[/b]";
																			}
																			
																		if(row)
																			{
																			if(setupText.Length>0) setupText+=", ";
																			setupText+="[b]ROW[/b]";
																			}
																		
																		if(ros)
																			{
																			if(setupText.Length>0) setupText+=", ";
																			setupText+="[b]ROS[/b]";
																			}
																		
																		setupText="Current pass: {0} of {1}: {2}".Fmt(count+1,total,setupText);
																		
																		// The summary inline lives on the UI thread, so it
																		// is set through the dispatcher from this background
																		// thread.
																		ec.Dispatcher.Invoke(delegate()
																			{
																			Content._mCurrentSetup.Inlines.SetFormat(setupText);
																			});
																			
																		IUrl temp=new Url("temp",rt.GetExtension());
																		// The composer is disposed after each pass by the
																		// using block; its report output goes to the
																		// temporary Url, while the archive data reaches the
																		// package through WriteArchive.
																		using(IReportComposer comp=Caller.CreateComposer(GenerationType.DataArchive,ec,rt,temp,file))
																			{
																			try
																				{
																				// Points the composer's feed at the shared package
																				// for this pass only; the finally clears it, so the
																				// feed drops the reference whether the pass succeeds
																				// or throws.
																				comp.DataFeed.WriteArchive=afile;
																				
																				try
																					{
																					comp.ComposeReport();
																					
																					// count grows only after a successful compose, so
																					// the "Pass#" text counts finished passes.
																					count++;
																					
																					TimeSpan t=DateTime.Now-start;
																					
																					Dispatcher.Invoke(delegate()
																						{
																						Content._mTextProgress.Inlines.SetFormat("Pass#: [b]{0}[/b] of [b]{1}[/b]. Time elapsed: [b]{2}[/b].".Fmt(count,total,t.ToPrettyString()));
																						});
																					}
																					catch(Exception exc)
																					{
																					// Any failure logs the message and stack trace, then
																					// jumps out of all the loops to done. aborted stops
																					// the package from being finished or moved.
																					ec.LogStandardLine("WARNING: Generation failed: {0}",exc.Message);
																					ec.LogStandardLine("Stack Trace: {0}",exc.StackTrace);
																					ec.LogStandardLine("Archive generation aborted");
																					aborted=true;
																					goto done;
																					}
																				}
																				finally
																				{
																				comp.DataFeed.WriteArchive=null;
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
								}
							}
						}
					
					// Reached both after the loops complete and by the goto on failure, so timing
					// lines and the log file are written in either case.
					done:
					DateTime end=DateTime.Now;
					ec.LogStandardLine("Archive generation ended: {0}" , end.ToLongTimeString());
					ec.LogStandardLine("Archive generation time: {0}", (end - start).ToPrettyString());
					IUrl logtext;
					
						{
						string fn="_SaveArchiveLog_{0}.txt".Fmt(now.ToString().ToFileName());					
						logtext=folder.AddFile(fn);
						// Runs on the UI thread because it reads _mLog.Text. The log file is
						// written to the folder even after an abort. On abort it returns before
						// the package is finished, so no archive file appears and the dialog stays
						// open.
						Dispatcher.Invoke(delegate()
							{
							string content=Content._mLog.Text.PatchNewlines();
							FileSystem.Default.WriteUrl(content, logtext);
							if(aborted) return;
							afile.AddLogFile(content);
							
							afile.AddArchiveFile(infofile);
							afile.ClosePackage();
							
							// The temporary package is moved to its final name only after
							// ClosePackage has finished writing it.
							FileSystem.Default.MoveFile(temparchive,archive);
							UM.TrySendFile(null,folder);
							
							Dialog.CloseWithResult(true);
							});
						}
					});
				}
				
			// False keeps the dialog open while the background run works; a successful run closes
			// it above.
			return false;
			}

		protected override void CheckRefreshStatus()
			{
			base.CheckRefreshStatus();
			}

		public override bool OnCommand(CommandContext cc)
			{
			return base.OnCommand(cc);
			}
		}


	/// <summary>
	/// Shows continents, countries, regions and cities found in the data feed as four selectable
	/// tables. DataFeed and AnalyticsFile must be set before LoadFromBackend, which uses both.
	/// </summary>
	public class PickRegionDialogPage: DialogPage<PickRegionPageContent>
		{
		/// <summary>
		/// During a command update, Clear All is enabled only when no background thread is running
		/// and at least one table has a selection; otherwise it clears the selection in all four
		/// tables.
		/// </summary>
		protected bool OnClearAllCommand(CommandContext cc)
			{
			if(cc.InUpdate)
				{
				cc.IsEnabled = BackgroundThread==null && (ContinentTable.GetSelected().FirstOrDefault()!=null || CountryTable.GetSelected().FirstOrDefault()!=null || RegionTable.GetSelected().FirstOrDefault()!=null || CityTable.GetSelected().FirstOrDefault()!=null);
				return true;
				}
			
			ContinentTable.SetSelected(null);
			CountryTable.SetSelected(null);
			RegionTable.SetSelected(null);
			CityTable.SetSelected(null);
			return true;				
			}

			public override bool OnCommand(CommandContext cc)
				{	
				if(cc.IsItemCommand("ClearAll"))
					return OnClearAllCommand(cc);
	
				return base.OnCommand(cc);
				}

		public DataFeed DataFeed{get;set;}
		public WebAnalyticsFile AnalyticsFile{get;set;}
		public UIRegionExtendedDataGridView ContinentTable{get;set;}
		public UIRegionExtendedDataGridView CountryTable{get;set;}
		public UIRegionExtendedDataGridView RegionTable{get;set;}
		public UIRegionExtendedDataGridView CityTable{get;set;}
		
		public PickRegionDialogPage()
			{
			Title="Select Geographic Area(s)";
			DialogTitle=Title;
			StartupSize=new Size{Width=900,Height=560};
			EnableScrollViewer=false;
			ConsoleStatusBar=Content._mStatusBar;
			InitializeComponent();
			}

		protected override void InitializeComponent1()
			{
			base.InitializeComponent1();
			Content.registry_MinVisits.ItemsSource=new MinVisitsUIValueCollection();
			// The control's default is the MinVisits value of a newly built DataFeed.
			Content.registry_MinVisits.SetDefaultValue(new DataFeed().MinVisits);
			
			// The tables are added left to right, with a splitter between each pair of neighbours.
			ContinentTable=new UIRegionExtendedDataGridView("Continent");
			ContinentTable.NoteText="found continents in the datafeed".Paren();
			Content._mTables.AddColumn(ContinentTable);
			Content._mTables.AddHSplitter();
			
			CountryTable=new UIRegionExtendedDataGridView("Country");
			CountryTable.NoteText="found no countries in the datafeed".Paren();
			Content._mTables.AddColumn(CountryTable);
			Content._mTables.AddHSplitter();
			
			RegionTable=new UIRegionExtendedDataGridView("Region");
			RegionTable.NoteText="found no regions (states) in the datafeed".Paren();
			Content._mTables.AddColumn(RegionTable);
			Content._mTables.AddHSplitter();
			
			CityTable=new UIRegionExtendedDataGridView("City");
			CityTable.NoteText="found no cities in the datafeed".Paren();
			Content._mTables.AddColumn(CityTable);
			}

		public override void LoadFromBackend()
			{
			base.LoadFromBackend();
			// Mirrors the file's IncludeROW setting, then starts the first geo download.
			Content._mIncludeROW.IsChecked=AnalyticsFile.IncludeROW;
			
			StartBackgroundThread();
			}
		
		void StartBackgroundThread()
			{
			// Copies the chosen minimum visits into the feed before downloading, keeping the
			// feed's current value as the fallback.
			DataFeed.MinVisits=Content.registry_MinVisits.GetControlInt(DataFeed.MinVisits);
			StartBackgroundThread
				(
				delegate()
					{
					// Swaps the feed onto the page's background context for the download; the
					// finally restores the previous context even if the download throws.
					ExecContext oec=DataFeed.ExecContext;
					
					try
						{
						DataFeed.ExecContext=BackgroundContext;						
						DataFeed.ExecContext.PresetStatusBar=this;
						
						DataFeed.TryDownloadGeoData(OverTime.Month,AnalyticsFile,false);
						}
						
						finally
						{
						DataFeed.ExecContext=oec;
						}
					}
				);
			}

		/// <summary>
		/// A change to the minimum-visits control starts a new download with the new value.
		/// </summary>
		protected override void OnInputChanged(object c)
			{
			base.OnInputChanged(c);
			if(c==Content.registry_MinVisits)
				StartBackgroundThread();
			}

		protected override void OnBackgroundThreadFinished()
			{
			base.OnBackgroundThreadFinished();
			
			// A null Continents table is treated as no data, and all four tables are emptied.
			// Otherwise each table shows its feed rows wrapped as UIRegion, and the file's saved
			// selections are reapplied. This branch expects Countries, Regions and Cities to be
			// set whenever Continents is.
			if(DataFeed.Continents!=null)
				{
				ContinentTable.Table.ItemsSource=DataFeed.Continents.DataRows.Select(p=>new UIRegion(p));
				CountryTable.Table.ItemsSource=DataFeed.Countries.DataRows.Select(p=>new UIRegion(p));
				RegionTable.Table.ItemsSource=DataFeed.Regions.DataRows.Select(p=>new UIRegion(p));
				CityTable.Table.ItemsSource=DataFeed.Cities.DataRows.Select(p=>new UIRegion(p));
				
				ContinentTable.SetSelected(AnalyticsFile.Continents);
				CountryTable.SetSelected(AnalyticsFile.Countries);
				RegionTable.SetSelected(AnalyticsFile.Regions);
				CityTable.SetSelected(AnalyticsFile.Cities);
				}
			else
				{
				ContinentTable.Table.ItemsSource=null;
				CountryTable.Table.ItemsSource=null;
				RegionTable.Table.ItemsSource=null;
				CityTable.Table.ItemsSource=null;
				}
				
			}
			
		public override bool ValidateInput()
			{
			return base.ValidateInput();
			}

		protected override void CheckRefreshStatus()
			{
			// While a download runs, the busy indicator shows and the tables are disabled.
			Content._mBackground.SetVisible(BackgroundThread!=null);
			
			Content._mTables.IsEnabled=BackgroundThread==null;
			base.CheckRefreshStatus();
			}
		}

	public class CreateStylesheetDialogPage: DialogPage<CreateStylesheetPageContent>
		{

		public override bool OnCommand(CommandContext cc)
			{
			return base.OnCommand(cc);
			}

		public IUrl NewUrl{get;set;}

		public CreateStylesheetDialogPage()
			{
			Title="Create Stylesheet";
			DialogTitle=Title;
			StartupSize=new Size{Width=423,Height=300};
			EnableScrollViewer=false;
			InitializeComponent();
			}

		protected override void InitializeComponent1()
			{
			base.InitializeComponent1();
			}

		public override void LoadFromBackend()
			{
			base.LoadFromBackend();
			}

		/// <summary>
		/// Rejects an invalid name, then builds the path in the user stylesheets folder with the
		/// "xamlres" extension and asks before overwriting an existing file. NewUrl is assigned
		/// before that question, so it holds the candidate path even when validation returns false.
		/// </summary>
		public override bool ValidateInput()
			{
			if(!ValidateFileName(Content.registry_Name,true))
				return false;
			
			string name=Content.registry_Name.GetControlString();
			NewUrl=XamlReportWriter.UserStylesheetsFolder.AddFile(name,"xamlres");
			
			if(NewUrl.DoesFileExist())
				{
				UM.Format("The stylesheet {0} exists.\n\nDo you want to overwrite it?",NewUrl.ToFileSystemPath().Quote());
				if(!UM.ConfirmYesNo()) return false;
				}
			
			return base.ValidateInput();
			}
		}
	}
