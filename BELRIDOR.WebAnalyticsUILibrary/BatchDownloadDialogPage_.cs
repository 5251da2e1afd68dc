/*
 * When OK is pressed, clones the caller's analytics file with daily granularity and no statistics,
 * then runs one download per combination of visit type, medium, geo and page/category on a
 * background thread. Each non-empty result is tagged with VisitType, GeoType and Geo columns and
 * appended into one combined table, which is written once as CSV after all queries finish.
 * Progress goes to the execution log, the progress bar and two text blocks, with UI updates
 * marshalled through the Dispatcher. When the thread finishes, it may hand the CSV to
 * UM.TrySendFile and closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Text;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Threading;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class BatchDownloadDialogPage : DialogPageWithCaller<BatchDownloadPageContent, AnalyticsEditor>
    {


		public override bool OnCommand(CommandContext cc)
		{

			return base.OnCommand(cc);
		}
        
		public BatchDownloadDialogPage()
		{
			this.Title = "Batch Download Data".Ellipses();
			base.DialogTitle = this.Title;
			// Integer division gives a startup size of 735 by 544.
			base.StartupSize = new Size(2205 / 3, 1632 / 3);

			base.DialogOkCaption = "Start Download";

			base.EnableScrollViewer = false;
			base.InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			// Hands the content's progress bar to the base page so that progress set through this
			// page shows on it.
			base.ConsoleProgressBar = base.Content._mProgress;
		}

		public override void LoadFromBackend()
		{
			base.LoadFromBackend();
		}


		public override bool ValidateInput()
		{
            // The disabled OK button acts as the in-progress flag: the first press disables it and
            // starts the work, and a later press returns true without starting a second download.
            if (!Dialog.OkButton.IsEnabled) { return true; }
            Dialog.OkButton.IsEnabled = false;
            Content.Progress.Visibility = Visibility.Visible;

            // The granularity and statistics changes below apply to the object returned by Clone,
            // which is then used for every query.
            var file = (WebAnalyticsFile)Caller.AnalyticsFile.Clone();

            file.GranularityType = GranularityType.Day;
			file.ApplyStatistics = false;
			
			// The target path is BatchDownloads/<name>/<name>_<timestamp>.csv under the user
			// documents path, with "Untitled" as the name when the caller has no current URL.
			IUrl folder = Url.UserDocumentsCompanyPath.AddFolder("BatchDownloads");

			var csvname = "Untitled";
			if (Caller.CurrentUrl != null) { csvname = Caller.CurrentUrl.NameWithoutExtension; }

			folder = folder.AddFolder(csvname);
			var target = folder.AddFile(csvname+"_"+DateTime.Now.ToString().ToFileName(), "csv");

			int count = 0;
			int rowcount = 0;
			new ReportTable("Batch Download");
			var q = "dimensions=ga:date,ga:medium,ga:pagePath,ga:pageTitle&metrics=ga:bounces,ga:entrances,ga:exits,ga:newVisits,ga:pageviews,ga:timeOnPage,ga:timeOnSite,ga:visits";

			var types = new[]
			{
				VisitType.Any, VisitType.NotBounce, VisitType.KeyEvent, VisitType.FirstSession, VisitType.RepeatSession
			};

			// The total is the product of the four list sizes, for example 5 × 2 media × 3 geos ×
			// 4 paths = 120 queries; an empty list makes it 0 and the loops do nothing.
			int max = types.Length * file.UIGeoListWithROW.Count() * file.QueryMedia.Count() * file.PagesAndCategories.Count();

			Content._mProgress.Maximum = max;


			// Everything inside runs off the UI thread, which is why every control update below
			// goes through Dispatcher.Invoke.
			StartBackgroundThread(delegate()
			{
				ExecContext ec = new ExecContext(this);
				ec.PresetLog = this.Content._mLog;
				ec.PresetProgressBar = this;
				ec.PresetStatusBar = this;
				ec.EnableTracing = true;  //ok, in case export is broken

				var dt1 = DateTime.Now;
				ec.LogStandardLine("Batch download started: {0}", dt1.ToLongTimeString());
				ec.LogStandardLine("---------------------------------------------------");

				ReportTable combined = null;

				foreach (var vt in types)
				{
					foreach (var med in file.QueryMedia)
					{
						foreach (var geo in file.UIGeoListWithROW)
						{
							foreach(var medpath in file.PagesAndCategories)
							{
								var sb = new StringBuilder();
								sb.Append(vt + ", ");
								sb.Append(med.UIName + ", ");
								sb.Append(geo + ", ");
								sb.Append(medpath.Path);
								string tname = sb.ToString();

								// Each iteration starts from a fresh raw query built from q and
								// narrows it by the four current filter values.
								QueryBuilder b = file.GetRawQuery(q);

								b.SetVisitType(vt);
								b.SetMediumFilter(med);
								b.SetGeoFilter(FilterType.Include, geo);
								b.SetQueryPathFilter(medpath);

								ec.LogStandardLine("Downloading query = {0}".Fmt(tname));

                                Dispatcher.Invoke(delegate()
                                {
                                    Content._mCurrentSetup.Inlines.SetFormat("Current query = [b]{0}[/b]".Fmt(tname));
                                });

								var dt = Caller.DataFeed.DownloadDataTable(b, "Batch - " + tname, null);

								// A table with no columns is left out of the CSV but still
								// counted, so count always reaches max.
								if (dt.Columns.Count > 0)
								{
                                    dt.DataTable.AddColumnWithValue("VisitType", vt.ToString());
                                    dt.DataTable.AddColumnWithValue("GeoType", geo.Type.ToString());
								    dt.DataTable.AddColumnWithValue("Geo", geo.Name);
									rowcount+=dt.DataTable.Rows.Count;

									// The first non-empty table becomes the combined table itself,
									// and later tables are appended into it.
									if(combined == null) { combined = dt; }
									else { combined.Append(dt); }
								}

								// The count rises once per query, whether or not its table had
								// columns.
								count++;

								// update status for each query.
								var elapsed = DateTime.Now - dt1;
								ec.LogStandardLine("{0} of {1} tables downloaded. Total row count = {2}", count,max, rowcount);

                                Dispatcher.Invoke(delegate()
                                {
                                    var tstatus = "[b]{0}[/b] of [b]{1}[/b] tables downloaded. Time elapsed: [b]{2}[/b]. Total row count: [b]{3}[/b].".Fmt(count, max, elapsed.ToPrettyString(), rowcount);
                                    Content._mTextProgress.Inlines.SetFormat(tstatus);
                                });
															
								ec.SetProgress(count, max);
							}
						}
					}
				}

				//write out file at the end.
				//technically, each query could get appended to the end of a huge file, 
				//which already has the header line written...

				using (var stream = new MemoryStream())
				{
					var writer = new StreamWriter(stream);
					// When no query returned columns, combined stays null and nothing is written
					// to the writer before the stream is saved.
					if(combined != null) { combined.DataTable.WriteCSV(writer); }
					FileSystem.Default.WriteUrl(stream, target);
				}
				


                var endTime = DateTime.Now;
                ec.LogStandardLine("Batch download ended: {0}", endTime.ToLongTimeString());
                ec.LogStandardLine("Batch download time: {0}", (endTime - dt1).ToPrettyString());

				var logfile = folder.AddFile("_BatchDownloadLog.txt");

				// The file is offered through UM.TrySendFile only when registry_true_Open is
				// checked; the dialog is then closed with a true result on the UI thread.
				Dispatcher.Invoke(delegate()
				{
					if (Content.registry_true_Open.IsChecked.IsTrue())
					{
						UM.TrySendFile(null, target);
					}

					Dialog.CloseWithResult(true);
				});
			});
			// Returning false keeps the dialog open while the download runs, and the background
			// delegate closes it when done.
			return false;
		}


		protected override void CheckRefreshStatus()
		{
			

			base.CheckRefreshStatus();
		}
	}
}
