/*
 * Recognizes known error pages at the start of a response body and turns each into its own
 * exception type; Throw returns normally when neither matches.
 */
using System.Linq;
using System.Text;

namespace TelreRex.UnifiedVideoApiClient.Exceptions;

public static class ContentThrowHelper
{
    private const string AlreadyRanMessage = "<html>Player is Busy</html>";
    private const string NoFramesMessage = "<html>Range error, no frames</html>";

    public static void Throw(byte[] buffer)
    {
        if (CheckContent(buffer, AlreadyRanMessage))
        {
            throw new AlreadyExportException();
        }

        if (CheckContent(buffer, NoFramesMessage))
        {
            throw new NoFramesException();
        }
    }

    private static bool CheckContent(byte[] buffer, string message)
    {
        // Only message.Length leading bytes are compared; a shorter buffer gives shorter text that
        // cannot match.
        byte[]? bufferStart = buffer.Take(message.Length).ToArray();
        var bufferStartText = Encoding.UTF8.GetString(bufferStart);
        return message == bufferStartText;
    }
}
