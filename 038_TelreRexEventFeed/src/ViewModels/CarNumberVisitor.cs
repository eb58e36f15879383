/*
 * Exports car number events as semicolon-separated text lines to a StreamWriter that the caller
 * owns; this class writes to it but never closes it. A caller writes the localized header once
 * with WriteHeader. Then each event passed to Visit, directly or through the EventVisitor that
 * AsVisitor returns wrapping this instance, becomes one line.
 */
using TelreRex.Client.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TelreRex.EventFeed.ViewModels
{
	public class CarNumberVisitor : IEventVisitor<CarNumberEventViewModel>
	{
		public CarNumberVisitor(StreamWriter streamWriter)
		{
			_streamWriter = streamWriter ?? throw new ArgumentNullException(nameof(streamWriter));
			_visitor = new EventVisitor(this);
			_groupSeparator = Client.Localization.Global.Language.DefaultWordSeparator;
		}

		public void WriteHeader()
		{
			var headerItems = new List<string>()
			{
				Client.Localization.Global.Language.DateAndTime,
				Client.Localization.Global.Language.Source,
				Client.Localization.Global.Language.Number,
				Client.Localization.Global.Language.Country,
				Client.Localization.Global.Language.Owner,
				Client.Localization.Global.Language.Brand,
				Client.Localization.Global.Language.Model,
				Client.Localization.Global.Language.Color,
				Client.Localization.Global.Language.Groups,
				Client.Localization.Global.Language.Direction
			};

			foreach (var item in headerItems)
			{
				_streamWriter.Write(item + ";");
			}
			_streamWriter.WriteLine();
		}

		public IEventVisitor AsVisitor() => _visitor;

		public void Visit(CarNumberEventViewModel ev)
		{
			var builder = new StringBuilder();
			// Null parts of the chain interpolate as empty text, so a car without properties still
			// yields a line with the same number of fields, just empty ones.
			builder.Append($"{ev.Timestamp};");
			builder.Append($"{ev.ChannelName};");
			builder.Append($"{ev.Number};");
			builder.Append($"{ev.Country?.Alpha2Name};");
			builder.Append($"{ev.CarProperties?.Owner?.Readable};");
			builder.Append($"{ev.CarProperties?.Model?.Brand};");
			builder.Append($"{ev.CarProperties?.Model?.Model};");
			builder.Append($"{ev.CarProperties?.Color?.Name};");
			builder.Append($"{GetGroups(ev.CarProperties?.Groups, _groupSeparator)};");
			builder.Append($"{DirectionHelper.GetDirectionName(ev.Direction)}");
			_streamWriter.WriteLine(builder.ToString());
		}

		/// <summary>
		/// Returns empty text for null groups. Otherwise it joins the group names with the
		/// language's word separator, so groups A and B give A, then the separator, then B.
		/// </summary>
		private static string GetGroups(IReadOnlyList<Client.SDK.CarGroup>? groups, string separator)
		{
			if (groups is null)
			{
				return string.Empty;
			}

			return string.Join(separator, groups.Select(x => x.Name));
		}

		private readonly StreamWriter _streamWriter;
		private readonly string _groupSeparator;
		private readonly IEventVisitor _visitor;
	}
}
