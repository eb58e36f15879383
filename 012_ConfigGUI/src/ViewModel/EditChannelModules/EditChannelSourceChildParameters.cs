/*
 * Packs a source child view's services and callbacks into one boxed tuple and unpacks such a tuple
 * back into a typed, read-only context object. Create and From each fix their own element order
 * and types, so a tuple only unpacks when its shape matches From exactly. Both methods agree that
 * the last item is a nested three-item tuple.
 */
using ConfigGUI.Model.Video;
using ConfigGUI.Services;

namespace ConfigGUI.ViewModel.EditChannelModules;

internal static class EditChannelSourceChildParameters
{
    /// <summary>
    /// Source child views read their command context from an untyped parameter.
    /// </summary>
    public static object Create(
        ChannelInfo channelInfo,
        ISaveSettingsProvider saveSettingsProvider,
        Action changeSource,
        Action<bool> selectedChannelChanged,
        Action<bool> changeDebugMode,
        IVideoControllerManager videoController,
        IVisualConnector visualConnector,
        IDebugModeController debugModeController,
        ServerConnectManager serverConnectManager,
        Action<bool> setTestingEnabled)
    {
        // The tuple has eight elements. The debug controller, server manager and testing callback
        // travel together as a nested tuple in the eighth slot. Any reader must match both this
        // order and this nesting.
        return (
            channelInfo,
            saveSettingsProvider,
            changeSource,
            selectedChannelChanged,
            changeDebugMode,
            videoController,
            visualConnector,
            (debugModeController, serverConnectManager, setTestingEnabled));
    }
}

/// <summary>
/// Immutable context for one source child view. Every property is get-only and assigned once in the
/// constructor.
/// </summary>
internal sealed class EditChannelSourceContext
{
    public EditChannelSourceContext(
        ChannelInfo channelInfo,
        IVideoControllerManager videoController,
        IVisualConnector visualConnector,
        ISaveSettingsProvider saveSettingsProvider,
        Action changeSource,
        Action<bool> selectedChannelChanged,
        ImageSize imageSize,
        IDebugModeController debugModeController,
        ServerConnectManager serverConnectManager)
    {
        ChannelInfo = channelInfo;
        VideoController = videoController;
        VisualConnector = visualConnector;
        SaveSettingsProvider = saveSettingsProvider;
        ChangeSource = changeSource;
        SelectedChannelChanged = selectedChannelChanged;
        ImageSize = imageSize;
        DebugModeController = debugModeController;
        ServerConnectManager = serverConnectManager;
    }

    public ChannelInfo ChannelInfo
    {
        get;
    }

    public IVideoControllerManager VideoController
    {
        get;
    }

    public IVisualConnector VisualConnector
    {
        get;
    }

    public ISaveSettingsProvider SaveSettingsProvider
    {
        get;
    }

    public Action ChangeSource
    {
        get;
    }

    public Action<bool> SelectedChannelChanged
    {
        get;
    }

    public ImageSize ImageSize
    {
        get;
    }

    public IDebugModeController DebugModeController
    {
        get;
    }

    public ServerConnectManager ServerConnectManager
    {
        get;
    }

    /// <summary>
    /// Unboxes the parameter as exactly this tuple shape: seven typed items and then a nested tuple
    /// whose third item is discarded. A null parameter, or a boxed tuple of any other element types
    /// or order, makes the cast throw rather than return a partial context.
    /// </summary>
    public static EditChannelSourceContext From(object parameter)
    {
        var (
            channelInfo,
            videoController,
            visualConnector,
            saveSettingsProvider,
            changeSource,
            selectedChannelChanged,
            imageSize,
            (debugModeController, serverConnectManager, _)) =
            ((
                ChannelInfo,
                IVideoControllerManager,
                IVisualConnector,
                ISaveSettingsProvider,
                Action,
                Action<bool>,
                ImageSize,
                (IDebugModeController, ServerConnectManager, Action<bool>))
            )parameter;

        return new EditChannelSourceContext(
            channelInfo,
            videoController,
            visualConnector,
            saveSettingsProvider,
            changeSource,
            selectedChannelChanged,
            imageSize,
            debugModeController,
            serverConnectManager);
    }
}
