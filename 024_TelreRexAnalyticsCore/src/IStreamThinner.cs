/*
 * Answers true or false for each timestamp passed to Analyze.
 */
using System;

namespace TelreRex.Analytics.Core;

public interface IStreamThinner
{
    bool Analyze(DateTime timestamp);
}
