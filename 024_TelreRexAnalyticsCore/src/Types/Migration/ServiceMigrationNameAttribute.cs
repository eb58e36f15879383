using System;

namespace TelreRex.Analytics.Core.Types.Migration;

/// <summary>
/// Inherited = false means a subclass of a marked migration is not found by the scan unless it
/// carries its own attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
internal sealed class ServiceMigrationNameAttribute: Attribute
{
    /// <summary>
    /// Типобезопасное имя сервис миграции.
    /// </summary>
    public string MigrationId { get; }

    /// <summary>
    /// Описание сервис миграции.
    /// </summary>
    public string Description { get; }

    /// <summary>
    /// Настройка сервис миграции.
    /// </summary>
    /// <param name="migrationId">типобезопасное имя сервис миграции.</param>
    /// <param name="description">Описание сервис миграции.</param>
    /// <exception cref="InvalidOperationException">migrationId не задан или равен <value>null</value></exception>
    public ServiceMigrationNameAttribute(string migrationId, string? description = null)
    {
        MigrationId = CheckNotEmpty(migrationId, nameof(migrationId));
        Description = description;
    }

    private static string CheckNotEmpty(string value, string parameterName)
    {
        // Null, empty and whitespace ids throw when the attribute is instantiated through
        // reflection during the migration scan, not at compile time.
        ArgumentException.ThrowIfNullOrWhiteSpace(value, parameterName);
        return value;
    }
}
