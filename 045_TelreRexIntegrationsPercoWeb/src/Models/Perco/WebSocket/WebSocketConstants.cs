namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

/// <summary>Channel identifiers for WebSocket messages.</summary>
public static class WsChannel
{
    /// <summary>System event channel.</summary>
    public const string SysServer = "ws_sysserver";

    /// <summary>Authentication channel — login/password exchange.</summary>
    public const string Auth = "auth";
}

/// <summary>Command values for WebSocket subscribe messages.</summary>
public static class WsCommand
{
    /// <summary>Subscribe to events.</summary>
    public const string Subscribe = "subscribe";

    /// <summary>Unsubscribe from events.</summary>
    public const string Unsubscribe = "unsubscribe";

    /// <summary>Request open verification for a device.</summary>
    public const string VerifyOpen = "verify_open";

    /// <summary>Cancel open verification for a device.</summary>
    public const string VerifyClose = "verify_close";

    /// <summary>Check if verification is active for a point.</summary>
    public const string VerifyCheck = "verify_check";

    /// <summary>Confirm or deny a verification attempt.</summary>
    public const string VerifyConfirm = "verify_confirm";
}
