/*
 * Thrown when a downloaded body starts with the no-frames range error page.
 */
using System;

namespace TelreRex.UnifiedVideoApiClient.Exceptions;

public class NoFramesException : Exception
{
}
