// ReSharper disable once CheckNamespace
namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Набор данных об изменениях в группе.
/// </summary>
/// <param name="Name">Новое название группы.</param>
/// <param name="Color">Новый цвет группы.</param>
public sealed record GroupChangeSet(string? Name = null, string? Color = null);
