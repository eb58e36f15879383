/*
 * Queues report exports as background tasks and writes each report to a uniquely named file in the
 * report folder. The properties classes supply the display name, task title and extension. The
 * service builds the path from these and a timestamp, checks that the folder can take a file, then
 * calls the export's SaveAsync. Success and failure both come back as task results holding the
 * path or the error message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using TelreRex.Client.Localization;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.Export;
using TelreRex.UICommon;

namespace TelreRex.Client
{
	public class CsvReportProperties : IReportProperties
	{
		public CsvReportProperties(string name)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));
		}
		
		public string Name { get; }
		/// <summary>
		/// The title is taken from the current language when the object is created.
		/// </summary>
		public string ExportTitle { get; } = Global.Language.SaveReportTitle;
		/// <summary>
		/// A fixed extension, used both as the file suffix and to search for existing names.
		/// </summary>
		public string Extension { get; } = "CSV";
	}

	public class ImageReportProperties : IReportProperties
	{
		public ImageReportProperties(string name, string extension)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Extension = extension ?? throw new ArgumentNullException(nameof(extension));
		}

		public string Extension { get; }
		public string Name { get; }
		public string ExportTitle { get; } = Global.Language.SaveReportTitle;
	}

	public class ExportReportService
	{
		private IBackgroundTaskService BackgroundTaskService { get; }
		
		private IAppOptions AppOptions { get; }
		
		/// <summary>
		/// Read from the options on every access, so a changed report path applies to the next
		/// save.
		/// </summary>
		private string DirectoryPath => this.AppOptions.Paths.ReportPath;
		
		public ExportReportService(IAppOptions appOptions, IBackgroundTaskService backgroundTaskService)
		{
			AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
			BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
		}

		public void SaveReport(IReportProperties reportProperties, IEventsExport eventsExport)
		{
			// The delegate ignores the task context, and the export runs only when the service
			// starts the task.
			BackgroundTaskConfig taskConfig = new BackgroundTaskConfig(reportProperties.ExportTitle, string.Empty, 
				(ctx) =>
				{
					return ExecuteSaveEventAsync(reportProperties, eventsExport);
				});
			BackgroundTaskService.Add(taskConfig);
		}
		
		private async Task<BackgroundTaskResult> ExecuteSaveEventAsync(IReportProperties reportProperties, IEventsExport export)
		{
			try
			{
				Directory.CreateDirectory(DirectoryPath);
				string itemsExtension = reportProperties.Extension;
				string[] existNames = Directory.EnumerateFiles(DirectoryPath, "*." + itemsExtension, SearchOption.TopDirectoryOnly).Select(Path.GetFileNameWithoutExtension).ToArray();
				// Second precision only, so two reports with one name in the same second are kept
				// apart by the unique-name helper. Only the timestamp goes through
				// ToValidFileName, so the report name must already be usable in a file name.
				string filenameRoot = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").ToValidFileName();
				string sourceName = UniqueNameHelper.GetUniqueName(existNames, $"{reportProperties.Name} {filenameRoot}");

				sourceName = $"{sourceName}.{itemsExtension}";
				var filePath = System.IO.Path.Combine(DirectoryPath, sourceName);

				// Checked after the name is chosen and before any writing. A refused check
				// rethrows its exception, which the catch below turns into a failure result.
				if (!ExportHelper.CheckIfCanCreateFileAtPath(DirectoryPath, out var exception))
					throw exception;

				// The configured image format is passed on to the export, with no cancellation.
				await export.SaveAsync(filePath, System.Threading.CancellationToken.None, AppOptions.FileFormat.Format).ConfigureAwait(false);
				var taskResultTemplateViewModel = BackgroundTaskResult
					.ConstructTemplate<SaveFrameSnapshotSuccessResultTemplateViewModel>(filePath);
				return new SuccessBackgroundTaskResult("Отчет успешно сохранен", taskResultTemplateViewModel);
			}
			catch (Exception e)
			{
				var taskResultTemplateViewModel = BackgroundTaskResult
					.ConstructTemplate<SaveFrameSnapshotFailureResultTemplateViewModel>(e.Message);
				return new FailureBackgroundTaskResult("Отчет не удалось сохранить", taskResultTemplateViewModel);
			}
		}
	}
}
