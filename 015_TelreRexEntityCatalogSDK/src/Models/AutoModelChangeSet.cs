// ReSharper disable once CheckNamespace
namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Набор данных об изменениях в модели.
/// </summary>
/// <param name="Name">Новое название модели.</param>
public sealed record AutoModelChangeSet(string? Name = null);
