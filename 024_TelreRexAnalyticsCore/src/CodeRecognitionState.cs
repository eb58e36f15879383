/*
 * Values start at 1, so an unset default of 0 names no state.
 */
namespace TelreRex.Analytics.Core;

public enum CodeRecognitionState
{
    Recognized = 1,
    NotRecognized = 2,
    NotFound = 3
}
