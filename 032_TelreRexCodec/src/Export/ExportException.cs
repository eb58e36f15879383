/*
 * Export failure that carries its ExportError both as the typed Error property and as the integer
 * code passed to CodecException. When no message is given, the enum's name is used.
 */
using TelreRex.Codec.Interop;

namespace TelreRex.Codec.Export;

public class ExportException : CodecException
{
    public ExportError Error { get; }

    public ExportException(ExportError exportError) : base((int)exportError, exportError.ToString())
    {
        Error = exportError;
    }

    public ExportException(ExportError exportError, string message) : base((int)exportError, message)
    {
        Error = exportError;
    }

    public ExportException(ExportError exportError, string message, Exception inner)
        : base((int)exportError, message, inner)
    {
        Error = exportError;
    }
}
