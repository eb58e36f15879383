/*
 * Records server-level failures in two places: the app events log, through the nested Logger, and
 * LastError, a descriptor the caller can read after the call. Most handlers first ask Logger to
 * write the entry and then build LastError from the matching static message builder, so the logged
 * and stored texts match. RestrictedByEnterprise stores a permission descriptor, while the other
 * handlers store an unknown-error descriptor. Each handler replaces LastError, so it holds only
 * the most recent failure.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Localization
{
  public class ServerReporter : IServerReporter
  {
    private readonly Logger _logger;
    public IErrorDescriptor LastError { get; private set; }

    public ServerReporter(IAppEventsLog appEventsLog)
    {
      _logger = new Logger(appEventsLog);
    }
    public void EnterpriseError(IServer server, Exception exception) 
    {
      _logger.EnterpriseError(server, exception);
      // The stored text is built inline but matches Logger.EnterpriseErrorMessage; this event is
      // logged as a notification, not an error.
      LastError = new UnknownErrorDescriptor("Ошибка обращения к серверу 'ЦСУ': '"+exception.Message+"'.");
    }
    public void InvalidMarker(Marker marker)
    {
      _logger.InvalidMarker(marker);
      LastError = new UnknownErrorDescriptor(Logger.InvalidMarkerMessage(marker));
    }
    public void OnConnectionLost(IServer server, Exception exception)
    {
      _logger.OnConnectionLost(server,exception);
      LastError = new UnknownErrorDescriptor(Logger.ConnectionLostMessage(server));
    }
    public void OnSecondaryNetworkAdapterError(IServer server, Exception ex)
    {
      _logger.OnSecondaryNetworkAdapterError(server,ex);
      LastError = new UnknownErrorDescriptor(Logger.SecondaryNetworkAdapterErrorMessage(server));
    }
    public void OnSettingsChanged(IServer server)
    {
      _logger.OnSettingsChanged(server);
      LastError = new UnknownErrorDescriptor(Logger.SettingsChangedMessage(server));
    }
    public void RestrictedByEnterprise(Marker marker)
    {
      _logger.RestrictedByEnterprise(marker);
      LastError = new PermissionErrorDescriptor(Logger.RestrictedByEnterpriseMessage(marker));
    }

    public void UnknownServerType(Marker marker)
    {
      _logger.UnknownServerType(marker);
      LastError = new UnknownErrorDescriptor(Logger.UnknownServerTypeMessage(marker));
    }
    
    public void UnknownError(Marker marker, Exception exception)
    {
      LastError = new UnknownErrorDescriptor($"Ошибка {exception.Message}. Сервер '{marker}'.");
    }
   
  
    /// <summary>
    /// Owns the log writes and the message texts. The static builders are internal so that
    /// ServerReporter can reuse them for LastError.
    /// </summary>
    private class Logger
    {
      private IAppEventsLog AppEventsLog { get; }

      /// <summary>
      /// Formats a server as its quoted name followed by host and port; for example, name A, host h
      /// and port 80 give "A" (h:80).
      /// </summary>
      private static string AsReadable(IServer server)
      {
        return $"\"{server.Name}\" ({server.Host}:{server.Port})";
      }
      
      public Logger(IAppEventsLog appEventsLog)
      {
        AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
      }

      public void OnSecondaryNetworkAdapterError(IServer server, Exception ex)
      {
        AppEventsLog.Error(server.Marker, SecondaryNetworkAdapterErrorMessage(server));
      }
      
      internal static string SecondaryNetworkAdapterErrorMessage(IServer server)
      {
        // Uses only the server name, unlike the other server messages, which go through
        // AsReadable.
        return string.Format(Global.Language.SecondaryNetworkAdapterError,server.Name);
      }

      public void OnSettingsChanged(IServer server)
      {
        AppEventsLog.Notify(server.Marker, SettingsChangedMessage(server));
      }

      internal static string SettingsChangedMessage(IServer server)
      {
        return "Настройки сервера "+AsReadable(server) + " были изменены";
      }

      public void OnConnectionLost(IServer server, Exception exception)
      {
        // Passes the exception along so the log entry carries it in addition to the text.
        AppEventsLog.Error(server.Marker,ConnectionLostMessage(server), exception: exception);
      }

      internal static string ConnectionLostMessage(IServer server)
      {
        return "Потеряна связь с сервером "+AsReadable(server);
      }


      public void RestrictedByEnterprise(Marker marker)
      {
        AppEventsLog.Error(marker,RestrictedByEnterpriseMessage(marker));
      }

      /// <summary>
      /// Built from the marker's host and port rather than from a server object.
      /// </summary>
      internal static string RestrictedByEnterpriseMessage(Marker marker)
      {
        return $"Доступ к серверу '{marker.Host}:{marker.Port}' запрещён политикой безопасности на ЦСУ, либо сервер не подключен к ЦСУ. Обратитесь к администатору.";
      }

      public void InvalidMarker(Marker marker)
      {
        AppEventsLog.Error(marker,InvalidMarkerMessage(marker));
      }

      internal static string InvalidMarkerMessage(Marker marker)
      {
        return $"Неправильный маркер: '{marker}'.";
      }

      public void UnknownServerType(Marker marker)
      {
        AppEventsLog.Error(marker, UnknownServerTypeMessage(marker));
      }

      internal static string UnknownServerTypeMessage(Marker marker)
      {
        return $"Неизвестная схема подключения: '{marker}'.";
      }


      public void EnterpriseError(IServer server, Exception exception)
      {
        AppEventsLog.Notify(server.Marker,EnterpriseErrorMessage(exception));
      }

      /// <summary>
      /// Includes only the exception message; the server given to EnterpriseError does not appear
      /// in the text.
      /// </summary>
      internal static string EnterpriseErrorMessage(Exception exception)
      {
        return "Ошибка обращения к серверу 'ЦСУ': '"+exception.Message+"'.";
      }

      public void UnknownError(Marker marker, Exception exception)
      {
        AppEventsLog.Error(marker,exception.Message);
      }
    }
  }
}
