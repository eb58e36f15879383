/*
 * Delegate in try-pattern form: its bool result says whether record intervals for the time range
 * came back through the out list.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK.Archive;

public delegate bool TryGetRecordsSnapshotHandler(TimeRange range, out IReadOnlyList<RecordInterval>? records);
