using System;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// Данные, необходимые для вкладки внешнего источника.
/// </summary>
internal sealed class ExternalSourceViewContext
{
    private ExternalSourceViewContext(
        ChannelInfo channelInfo,
        ISaveSettingsProvider saveSettingsProvider,
        Action changeSource)
    {
        ChannelInfo = channelInfo;
        SaveSettingsProvider = saveSettingsProvider;
        ChangeSource = changeSource;
    }

    /// <summary>
    /// Информация о канале.
    /// </summary>
    public ChannelInfo ChannelInfo { get; }

    /// <summary>
    /// Провайдер сохранения настроек.
    /// </summary>
    public ISaveSettingsProvider SaveSettingsProvider { get; }

    /// <summary>
    /// Возвращает редактор канала к выбору источника.
    /// </summary>
    public Action ChangeSource { get; }

    /// <summary>
    /// Создаёт контекст из параметра вкладки.
    /// </summary>
    public static ExternalSourceViewContext From(object parameter)
    {
        // The parameter must be exactly this ten-element tuple; any other type, or null, throws on
        // the cast. Only the first three elements are kept.
        var (channelInfo, saveSettingsProvider, changeSource, _, _, _, _, _, _, _) =
            ((ChannelInfo, ISaveSettingsProvider, Action, Action<bool>, Action<bool>, IVideoControllerManager,
                    IVisualConnector, IDebugModeController, ServerConnectManager, Action<bool>)
                )parameter;

        return new ExternalSourceViewContext(channelInfo, saveSettingsProvider, changeSource);
    }
}
