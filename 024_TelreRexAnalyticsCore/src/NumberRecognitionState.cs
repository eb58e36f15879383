/*
 * Outcome of number recognition; the values start at 1, so the default zero names no member.
 */
namespace TelreRex.Analytics.Core;

public enum NumberRecognitionState
{
    Recognized = 1,
    NotRecognized,
    NotFound,
}
