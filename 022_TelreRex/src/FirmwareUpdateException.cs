/*
 * Exception type for firmware update failures, with the usual constructor set including the
 * protected serialization one.
 */
using System.Runtime.Serialization;

namespace TelreRex;

[Serializable]
public class FirmwareUpdateException : Exception
{
    public FirmwareUpdateException()
    {
    }

    public FirmwareUpdateException(string message) : base(message)
    {
    }

    public FirmwareUpdateException(string message, Exception inner) : base(message, inner)
    {
    }

    protected FirmwareUpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
