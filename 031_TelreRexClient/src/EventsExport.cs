/*
 * Writes a list of events to a file as a UTF-8 text report through a visitor. The events come from
 * a delegate given to the constructor, and a subclass supplies the visitor bound to the file's
 * writer. Each event then dispatches itself to that visitor in list order.
 */
using System.IO;
using System.Text;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.Client
{
	public abstract class EventsExport<TEventViewModel, TEventVisitor> : IEventsExport
		where TEventViewModel : IEventVisitable
		where TEventVisitor : IEventVisitor<TEventViewModel>
	{
		private System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TEventViewModel>>> GetEventsFunc { get; }
		
		/// <summary>
		/// The delegate is stored and called on each SaveAsync, so every save gets a fresh event
		/// list.
		/// </summary>
		protected EventsExport(System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TEventViewModel>>> getEventsFunc)
		{
			this.GetEventsFunc = getEventsFunc;
		}

		public async System.Threading.Tasks.Task SaveAsync(string filePath, System.Threading.CancellationToken cancellationToken, ImageFileFormat imageFormat)
		{
			// The token reaches only the event fetch, and ConfigureAwait(false) lets the file
			// writing continue off the caller's context.
			var events = await GetEventsFunc(cancellationToken).ConfigureAwait(false);
			WriteReport(filePath, events);
		}

		private void WriteReport(string filenameToExport, System.Collections.Generic.IReadOnlyList<TEventViewModel> events)
		{
			// FileMode.Create replaces any existing file, and the writer is disposed before the
			// stream, which flushes the text.
			using var stream = File.Open(filenameToExport, FileMode.Create);
			using var sw = new StreamWriter(stream, Encoding.UTF8);

			var reportVisitor = InitializeVisitor(sw);
			foreach (var item in events)
			{
				item.Accept(reportVisitor.AsVisitor());
			}
		}

		/// <summary>
		/// Called once per report, after the file is open.
		/// </summary>
		protected abstract TEventVisitor InitializeVisitor(StreamWriter stream);
	}
}
