/*
 * Byte-backed enum with three choices: Reset (0), Drop (1) and Queue (2).
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK.Events;

public enum EventBehavior : byte {
    Reset,
    Drop,
    Queue
}
