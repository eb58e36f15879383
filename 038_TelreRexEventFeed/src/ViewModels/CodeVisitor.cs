/*
 * Writes code events as semicolon-separated text rows to a stream writer. WriteHeader emits five
 * localized column titles, and Visit writes one row per event with the same five fields in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
	public class CodeVisitor : IEventVisitor<CodeEventViewModel>
	{
		private readonly StreamWriter _streamWriter;
		private readonly IEventVisitor _visitor;

		public CodeVisitor(StreamWriter streamWriter)
		{
			_streamWriter = streamWriter ?? throw new ArgumentNullException(nameof(streamWriter));
			// Wraps this instance so it can be handed out through AsVisitor.
			_visitor = new EventVisitor(this);
		}

		public void WriteHeader()
		{
			var headers = new List<string>()
			{
				Global.Language.DateAndTime,
				Global.Language.Source,
				Global.Language.Code,
				Global.Language.ConditionName,
				Global.Language.ConditionDescription,
			};

			foreach (var header in headers)
			{
				// Every field, the last one included, ends with a semicolon.
				_streamWriter.Write($"{header};");
			}
			_streamWriter.WriteLine();
		}

		public IEventVisitor AsVisitor()
		{
			return _visitor;
		}

		public void Visit(CodeEventViewModel ev)
		{
			var csv = new StringBuilder();
			csv.Append($"{ev.Timestamp};");
			csv.Append($"{ev.ChannelName};");
			csv.Append($"{ev.Number};");
			// A missing alarm or condition writes an empty field, so the row keeps five columns.
			csv.Append($"{ev.AlarmData?.Condition?.Name ?? string.Empty};");
			csv.Append($"{ev.AlarmData?.Condition?.Description ?? string.Empty};");

			_streamWriter.WriteLine(csv.ToString());
		}
	}
}
