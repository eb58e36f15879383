using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// An editor that the common settings open over the video: the process zone or the camera
/// perspective. It follows the frame's size, keeps Save off while it is open, and Apply or Cancel
/// close it through the owner's onClose.
/// </summary>
public abstract class AnalyticsModuleCommonSettingsEditingBaseViewModel : ViewModelBase
{
    private readonly Action _onClose;

    protected AnalyticsModuleCommonSettingsEditingBaseViewModel(ChannelInfo channelInfo, ImageSize imageSize,
        ISaveSettingsProvider saveSettingsProvider, Action onClose)
        : this(imageSize, saveSettingsProvider, onClose)
    {
        ChannelInfo = channelInfo;
    }

    protected AnalyticsModuleCommonSettingsEditingBaseViewModel(ImageSize imageSize,
        ISaveSettingsProvider saveSettingsProvider, Action onClose)
    {
        ImageSize = imageSize;
        SaveSettingsProvider = saveSettingsProvider;
        _onClose = onClose;
        SaveSettingsProvider.IsSaveBtnEnabled = false;
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;
        ApplyCommand = new CommandHandler(Apply);
        CancelCommand = new CommandHandler(OnClose);
    }

    public ChannelInfo? ChannelInfo { get; }

    public ImageSize ImageSize { get; }

    public ISaveSettingsProvider SaveSettingsProvider { get; }

    /// <summary>
    /// True until the video has a size, which editors must not take for their surface.
    /// </summary>
    protected bool IsImageSizeEmpty => ImageSize.Width <= 0 || ImageSize.Height <= 0;

    public ICommand ApplyCommand { get; }

    public ICommand CancelCommand { get; }

    protected virtual void ApplyHandler()
    {
    }

    protected virtual void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
    {
    }

    private void Apply()
    {
        ApplyHandler();
        OnClose();
    }

    /// <summary>
    /// Save comes back on when the editor closes.
    /// </summary>
    protected void OnClose()
    {
        SaveSettingsProvider.IsSaveBtnEnabled = true;
        _onClose();
    }

    public override void Dispose()
    {
        ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
        base.Dispose();
    }
}
