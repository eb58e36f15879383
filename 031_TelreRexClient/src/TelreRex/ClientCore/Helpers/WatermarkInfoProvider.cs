/*
 * Holds the export watermark settings as one shared instance: the text is the current user's login
 * name, and the flag comes from the security service. The flag is re-read whenever
 * NeedWatermarkTag raises CanExecuteChanged, until Dispose unsubscribes.
 */
using Catel.IoC;

using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// Предоставляет инфо о водяных знаках.
/// Синглтон.
/// </summary>
public class WatermarkInfoProvider : NotifyObject, IDisposable
{
    /// <summary>
    /// Текст водяных знаков, при экспорте видео и картинок.
    /// </summary>
    public string WatermarkText { get; }

    private bool _needWatermark;
    /// <summary>
    /// Нужно ли накладывать водяные знаки, при экспорте видео и картинок.
    /// </summary>
    public bool NeedWatermark
    {
        get => _needWatermark;
        private set => SetProperty(ref _needWatermark, value);
    }

    /// <summary>
    /// Built on first use of the class's statics. A missing service or an empty login while
    /// watermarks are needed throws from the private constructor during that initialisation.
    /// </summary>
    public static WatermarkInfoProvider Instance { get; } = new();
    private ISecurityService SecurityService { get; }

    private WatermarkInfoProvider()
    {
        var dependencyResolver = this.GetDependencyResolver();
        var currentUser = dependencyResolver.Resolve<ICurrentUser>();
        SecurityService = dependencyResolver.Resolve<ISecurityService>();
        
        if (currentUser == null)
        {
            throw new ArgumentNullException(nameof(currentUser));
        }
        if (SecurityService == null)
        {
            throw new ArgumentNullException(nameof(SecurityService));
        }
        WatermarkText = currentUser.LoginName;
        NeedWatermark = SecurityService.NeedWatermark;
        // An empty login is only rejected when a watermark is required, because the text would
        // otherwise be blank.
        if (NeedWatermark && string.IsNullOrEmpty(WatermarkText))
        {
            throw new ArgumentException("Value cannot be null or empty.", nameof(WatermarkText));
        }
        SecurityCommandsTags.NeedWatermarkTag.CanExecuteChanged += OnCheckNeedWatermark;
    }

    private void OnCheckNeedWatermark(object sender, EventArgs e)
    {
        // Other tags sharing this handler are ignored; only NeedWatermarkTag refreshes the flag.
        if (sender is SecurityCommandTag securityCommand && securityCommand == SecurityCommandsTags.NeedWatermarkTag)
        {
            NeedWatermark = SecurityService.NeedWatermark;
        }
    }

    public void Dispose()
    {
        SecurityCommandsTags.NeedWatermarkTag.CanExecuteChanged -= OnCheckNeedWatermark;
    }
}
