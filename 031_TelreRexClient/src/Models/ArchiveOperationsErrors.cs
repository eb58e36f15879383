using TelreRex.Client.SDK;
using static TelreRex.Client.Localization.Global;

namespace TelreRex.Client.Models;

/// <summary>
/// The errors of the archive operations on one channel, at most one of each kind at a time: a new
/// error of a kind replaces the old one, Clear removes it.
/// </summary>
public sealed class ArchiveOperationsErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private IErrorDescriptor _enableChannelError;
    private IErrorDescriptor _disableChannelError;
    private IErrorDescriptor _flushStorageError;
    private IErrorDescriptor _playError;
    private IErrorDescriptor _setFrameStreamError;
    private IErrorDescriptor _setPositionError;

    public void AddEnableChannelError(Exception exception) => Set(ref _enableChannelError, exception);

    public void ClearEnableChannelError() => RemoveError(ref _enableChannelError);

    public void AddDisableChannelError(Exception exception) => Set(ref _disableChannelError, exception);

    public void AddFlushStorageError(Exception exception) => Set(ref _flushStorageError, exception);

    public void ClearFlushStorageError() => RemoveError(ref _flushStorageError);

    public void AddPlayError(Exception exception) => Set(ref _playError, exception, Language.PlayForwardError);

    public void ClearPlayError() => RemoveError(ref _playError);

    public void AddSetFrameStreamError(Exception exception) => Set(ref _setFrameStreamError, exception);

    public void ClearSetFrameStreamError() => RemoveError(ref _setFrameStreamError);

    public void AddSetPositionError(Exception exception) => Set(ref _setPositionError, exception, Language.SetPositionError);

    public void ClearSetPositionError() => RemoveError(ref _setPositionError);

    private void Set(ref IErrorDescriptor slot, Exception exception, string? title = null)
    {
        RemoveError(ref slot);
        slot = AddError(title == null
            ? ErrorDescriptorFactory.CreateFrom(exception)
            : new UnknownErrorDescriptor($"{title}: {exception.Message}"));
    }
}
