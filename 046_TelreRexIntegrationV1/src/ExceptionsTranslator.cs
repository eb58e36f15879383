/*
 * Converts exceptions from the messaging and networking layers into the client SDK's exception
 * types, stamping each with the Marker given at construction. Aggregate exceptions are rebuilt
 * with their inner exceptions translated recursively, and unrecognized exceptions are returned
 * unchanged.
 */
using System;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Messaging;
using TelreRex.Networking;

namespace TelreRex.IntegrationV1;

public class ExceptionsTranslator
{
    /// <summary>
    /// Passed to each SDK exception that Translate builds.
    /// </summary>
    private Marker Marker { get; }


    public ExceptionsTranslator(Marker marker)
    {
        Marker = marker;
    }


    public Exception Translate(Exception ex)
    {
        // Arms are tried top to bottom, so the general PermissionException arm only gets
        // permission errors that the specific arms above did not match. Parse failures keep their
        // setting name.
        return ex switch
        {
            AggregateException aggregateException => new AggregateException(aggregateException.InnerExceptions.Select(Translate)),
            ServerDisconnectedException => new TelreRex.Client.SDK.Exceptions.ServerDisconnectedException(Marker),
            ConnectPermissionException => new TelreRex.Client.SDK.Exceptions.ConnectPermissionException(Marker),
            ConfigurePermissionException => new TelreRex.Client.SDK.Exceptions.ConfigurePermissionException(Marker),
            ArchivePermissionException => new TelreRex.Client.SDK.Exceptions.ArchivePermissionException(Marker),
            ControlPermissionException => new TelreRex.Client.SDK.Exceptions.ControlPermissionException(Marker),
            PermissionException => new TelreRex.Client.SDK.Exceptions.PermissionException(Marker),
            ParseSettingException parseSettingException => new TelreRex.Client.SDK.Exceptions.ParseServerSettingException(Marker, parseSettingException.SettingName),
            _ => ex
        };
    }
}
