/*
 * Writes parking records as semicolon-separated text lines to a caller-owned StreamWriter.
 * Subclasses supply the column list as name and value-selector pairs. WriteHeader writes the
 * names, and Visit writes one row per ParkingViewModel using the same selectors, so header and
 * rows stay aligned. AsVisitor hands out an EventVisitor built around this instance.
 */
using System.IO;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

public abstract class BaseVisitor : IEventVisitor<ParkingViewModel>
{
    private const string Separator = ";";
    
    protected BaseVisitor(StreamWriter streamWriter)
    {
        _streamWriter = streamWriter ?? throw new ArgumentNullException(nameof(streamWriter));
        _visitor = new EventVisitor(this);
    }

    protected abstract IEnumerable<(string Name, Func<ParkingViewModel, string> Value)> Columns { get; }
    
    public void WriteHeader()
    {
        var tokens = Columns.Select(x => x.Name);
        var csvLine = GetCsvLine(tokens);
        
        _streamWriter.WriteLine(csvLine);
    }

    public IEventVisitor AsVisitor() => _visitor;

    public void Visit(ParkingViewModel ev)
    {
        var tokens = Columns.Select(x => x.Value(ev));
        var csvLine = GetCsvLine(tokens);
        
        _streamWriter.WriteLine(csvLine);
    }

    private static string GetCsvLine(IEnumerable<string> tokens)
    {
        // The appended empty token makes every line end with a separator, e.g. tokens "A" and "B"
        // give "A;B;".
        var tokensWithEmptyEnd = tokens.Append(string.Empty);
        var csvLine = string.Join(Separator, tokensWithEmptyEnd);

        return csvLine;
    }

    protected static string GetTime(DateTime? timestamp)
    {
        // A missing timestamp gives null, which string.Join writes as an empty cell.
        if (!timestamp.HasValue) return null;
        
        return timestamp.Value.ToString("G");
    }

    protected static string GetDuration(ParkingViewModel ev)
    {
        // Days.hours:minutes with two-digit fields, e.g. 1 day 2 hours 5 minutes gives "01.02:05".
        return ev.Duration.ToString(@"dd\.hh\:mm");
    }

    private readonly StreamWriter _streamWriter;
    private readonly IEventVisitor _visitor;
}
