/*
 * Writes wagon-number events as semicolon-separated text lines to a stream writer it neither opens
 * nor closes. WriteHeader writes the localized column names, and each Visit writes one event row.
 * AsVisitor exposes an EventVisitor wrapping this instance, so it can be passed where an untyped
 * visitor is expected.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    public class WagonNumberVisitor : IEventVisitor<WagonNumberEventViewModel>
    {
        public WagonNumberVisitor(StreamWriter streamWriter)
        {
            _streamWriter = streamWriter;
            _visitor = new EventVisitor(this);
        }

        public IEventVisitor AsVisitor()
        {
            return _visitor;
        }

        /// <summary>
        /// Fields follow the header order; the direction field has no trailing semicolon, unlike
        /// every header cell.
        /// </summary>
        public void Visit(WagonNumberEventViewModel ev)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.Append($"{ev.Timestamp};");
            stringBuilder.Append($"{ev.ChannelName};");
            stringBuilder.Append($"{ev.Number};");
            stringBuilder.Append($"{DirectionHelper.GetDirectionName(ev.Direction)}");

            _streamWriter.WriteLine(stringBuilder.ToString());
        }

        public void WriteHeader()
        {
            //Формируем первую строку, называя столбцы
            var metaInfo = new List<string>
            {
                Client.Localization.Global.Language.DateAndTime,
                Client.Localization.Global.Language.Source,
                Client.Localization.Global.Language.Number,
                Client.Localization.Global.Language.Direction,
            };

            foreach (var value in metaInfo)
            {
                _streamWriter.Write(value + ";");
            }

            _streamWriter.WriteLine();
        }

        readonly StreamWriter _streamWriter;
        private readonly IEventVisitor _visitor;
    }
}
