using TelreRex.IPCamsDesc;
using TelreRex.Configurator.SDK;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Камера определенной марки
/// </summary>
public class Brand
{
    public Brand(string name, IReadOnlyList<CameraModelDescription> models)
    {
        // The first model's flag decides; only when the list is empty does an empty or null name
        // mark the brand unknown.
        IsUnknown = models.FirstOrDefault()?.IsUnknown ?? string.IsNullOrEmpty(name);
        // Unknown brands always show the localized label instead of the passed name.
        Name = IsUnknown ? Localization.UnknownBrand : name;
        Models = models;
    }

    /// <summary>
    /// Имя Бренда
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Модели известных камер
    /// </summary>
    public IReadOnlyList<CameraModelDescription> Models { get; }

    public bool IsUnknown { get; }
}
