/*
 * Writes person-checkpoint sessions as semicolon-separated text. WriteHeader emits the column
 * titles once. Each Visit then writes one row for the session, followed by one row per person
 * event in it. The fields written in Visit must follow the header's column order: start, end,
 * source, the three name parts, recognition time, absence reason, note, processed. AsVisitor hands
 * out a non-generic visitor built around this instance in the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.PersonCheckpoint.Core;

public class PersonCheckpointSessionVisitor : IEventVisitor<PersonCheckpointSessionViewModel>
{
    /// <summary>
    /// Used for every timestamp: day.month.year, then 24-hour hours:minutes:seconds.
    /// </summary>
    private const string TimeFormat = "dd.MM.yyyy HH:mm:ss";
    
    private readonly StreamWriter _streamWriter;
    private readonly IEventVisitor _visitor;

    public PersonCheckpointSessionVisitor(StreamWriter streamWriter)
    {
        _streamWriter = streamWriter ?? throw new ArgumentNullException(nameof(streamWriter));
        _visitor = new EventVisitor(this);
    }

    public void WriteHeader()
    {
        // Every title, the last included, is followed by a semicolon, so the header line ends with
        // a trailing separator.
        foreach (var s in new[]
                 {
                     Client.Localization.Global.Language.Start,
                     Client.Localization.Global.Language.End,
                     Client.Localization.Global.Language.Source,
                     Client.Localization.Global.Language.LastName,
                     Client.Localization.Global.Language.FirstName,
                     Client.Localization.Global.Language.MiddleName,
                     Client.Localization.Global.Language.TimeCheckpoint,
                     Client.Localization.Global.Language.ReasonAbsence,
                     Client.Localization.Global.Language.Note,
                     Client.Localization.Global.Language.Processed,
                 })

            _streamWriter.Write(s + ";");

        _streamWriter.WriteLine();
    }
    
    public IEventVisitor AsVisitor() => _visitor;

    public void Visit(PersonCheckpointSessionViewModel sessionEvent)
    {
        var sb = new StringBuilder();

        // The session row fills only the first three columns; the person columns stay empty on
        // this line.
        sb.Append($"{sessionEvent.Start.ToString(TimeFormat)};");
        sb.Append($"{sessionEvent.End.ToString(TimeFormat)};");
        sb.Append($"{sessionEvent.ChannelName};");

        _streamWriter.WriteLine(sb.ToString());

        // Events are sorted by their readable person data before writing.
        var events = sessionEvent.Events.OrderBy(x => x.PersonDataReadable);
        foreach (var ev in events)
        {
            sb = new StringBuilder();
            // Three empty fields skip the start, end and source columns, so the person data lines
            // up under the name headers.
            sb.Append(";;;");
            
            if (ev.PersonData is not null)
            {
                sb.Append($"{ev.PersonData.Surname};");
                sb.Append($"{ev.PersonData.Name};");
                sb.Append($"{ev.PersonData.Patronymic};");
            }
            else
            {
                // Without person data, each of the three name columns gets the localized no-info
                // text, so the column count stays the same.
                sb.Append($"{Client.Localization.Global.Language.NoInfo};");
                sb.Append($"{Client.Localization.Global.Language.NoInfo};");
                sb.Append($"{Client.Localization.Global.Language.NoInfo};");
            }

            // Recognition time is written only when the event has a trace id; otherwise the field
            // stays empty but keeps its separator.
            if (ev.HasTraceId)
            {
                sb.Append($"{ev.RecognitionTime.ToString(TimeFormat)};");
            }
            else
            {
                sb.Append($";");
            }
            
            string reasonAbsenceText;
            // Any absence reason other than the two known values produces an empty field.
            if (ev.ReasonsAbsence == ReasonsAbsence.Disrespectful) 
                reasonAbsenceText = Client.Localization.Global.Language.ReasonAbsence_Disrespectful;
            else if(ev.ReasonsAbsence == ReasonsAbsence.Respectful) 
                reasonAbsenceText = Client.Localization.Global.Language.ReasonAbsence_Respectful;
            else
                reasonAbsenceText = "";
            
            sb.Append($"{reasonAbsenceText};");

            sb.Append($"{ev.Description};");
            // The processed column gets a fixed literal only when the flag is set; an unprocessed
            // row simply ends after the note column.
            if(ev.Processed) sb.Append($"Обработано;");
            
            _streamWriter.WriteLine(sb.ToString());
        }
    }
}
