/*
 * Thrown when a downloaded body starts with the player-busy error page.
 */
using System;

namespace TelreRex.UnifiedVideoApiClient.Exceptions;

public class AlreadyExportException : Exception
{
}
