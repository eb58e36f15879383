using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// The positions of a shift detector's anchors as the processor last saw them, in its own text
/// form (Data, Length characters long), and when; an empty vector carries none.
/// </summary>
public record AnchorVector(bool IsEmpty, int Length, string Data, DateTime Timestamp);
