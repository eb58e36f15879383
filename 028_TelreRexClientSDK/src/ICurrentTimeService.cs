/*
 * Supplies the current time as a DateTime through a single property.
 */
namespace TelreRex.Client.SDK;

using System;

public interface ICurrentTimeService
{
    DateTime TimeNow { get; }
}
