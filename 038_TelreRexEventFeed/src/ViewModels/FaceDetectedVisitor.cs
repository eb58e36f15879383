/*
 * Writes face-detected events as semicolon-separated lines, with a localized header row, to a
 * caller-supplied StreamWriter, using one of two visitors. Each wraps itself in an EventVisitor,
 * returned by AsVisitor, for code that takes a plain IEventVisitor. FaceDetectedVisitor writes six
 * columns, ending with comma-joined group names. SimilarFaceDetectedVisitor writes five columns,
 * each followed by a semicolon including the last, and no groups. Neither class flushes or
 * disposes the writer.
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
	public class FaceDetectedVisitor : IEventVisitor<FaceDetectedEventViewModel>
	{
		private readonly StreamWriter _streamWriter;
		private readonly IEventVisitor _visitor;

		public FaceDetectedVisitor(StreamWriter streamWriter)
		{
			_streamWriter = streamWriter;
			_visitor = new EventVisitor(this);
		}

		public IEventVisitor AsVisitor()
		{
			return _visitor;
		}

		public void Visit(FaceDetectedEventViewModel ev)
		{
			// string.Join writes null values as empty, so an event without PersonData yields empty
			// name fields and an empty group column.
			string lineValues = string.Join(";",
				ev.Timestamp,
				ev.ChannelName,
				ev.PersonData?.Surname,
				ev.PersonData?.Name,
				ev.PersonData?.Patronymic,
				string.Join(",", ev.PersonData?.GroupList?.Select(x => x.Name) ?? Array.Empty<string>()));

			_streamWriter.WriteLine(lineValues);
		}

		public void WriteHeader()
		{
			// Column order must match the values written in Visit.
			string header = string.Join(";",
				Global.Language.DateAndTime,
				Global.Language.Source,
				Global.Language.LastName,
				Global.Language.FirstName,
				Global.Language.MiddleName,
				Global.Language.Groups);

			_streamWriter.WriteLine(header);
		}

		/// <summary>
		/// Writes the given line unchanged, for callers that build their own header.
		/// </summary>
		public void WriteHeader(string line)
		{
			_streamWriter.WriteLine(line);
		}
	}

	public class SimilarFaceDetectedVisitor : IEventVisitor<FaceDetectedEventViewModel>
	{
		private readonly StreamWriter _streamWriter;
		private readonly IEventVisitor _visitor;

		public SimilarFaceDetectedVisitor(StreamWriter streamWriter)
		{
			_streamWriter = streamWriter;
			_visitor = new EventVisitor(this);
		}

		public IEventVisitor AsVisitor()
		{
			return _visitor;
		}

		public void Visit(FaceDetectedEventViewModel ev)
		{
			StringBuilder str = new StringBuilder();
			// Every value, including the last, ends with a semicolon, so each row ends with a
			// trailing separator.
			str.Append($"{ev.Timestamp};");
			str.Append($"{ev.ChannelName};");
			str.Append($"{ev.PersonData?.Surname};");
			str.Append($"{ev.PersonData?.Name};");
			str.Append($"{ev.PersonData?.Patronymic};");

			_streamWriter.WriteLine(str.ToString());
		}

		public void WriteHeader()
		{
			// The inner braces only group statements; the resulting column order must match Visit.
			var values = new List<string>();
			{
				values.Add(Global.Language.DateAndTime);
				values.Add(Global.Language.Source);
			}

			{
				values.Add(Global.Language.LastName);
				values.Add(Global.Language.FirstName);
				values.Add(Global.Language.MiddleName);
			}

			foreach (string value in values)
			{
				_streamWriter.Write(value + ";");
			}

			_streamWriter.WriteLine();
		}

		public void WriteHeader(string line)
		{
			_streamWriter.WriteLine(line);
		}
	}
}
