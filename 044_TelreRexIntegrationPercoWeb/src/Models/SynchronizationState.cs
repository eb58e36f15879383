using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models;
/// <summary>Представляет статус синхронизации.</summary>
[JsonDerivedType(typeof(NoneSynchronization), nameof(NoneSynchronization))]
public record NoneSynchronization : SynchronizationState;
/// <summary>Представляет статус запущенной синхронизации.</summary>
[JsonDerivedType(typeof(RunningSynchronization), nameof(RunningSynchronization))]
public record RunningSynchronization : SynchronizationState;
/// <summary>Представляет статус завершённой синхронизации.</summary>
[JsonDerivedType(typeof(CompleteSynchronization), nameof(CompleteSynchronization))]
public record CompleteSynchronization : SynchronizationState;
/// <summary>Представляет статус прерванной синхронизации.</summary>
[JsonDerivedType(typeof(CanceledSynchronization), nameof(CanceledSynchronization))]
public record CanceledSynchronization : SynchronizationState;
