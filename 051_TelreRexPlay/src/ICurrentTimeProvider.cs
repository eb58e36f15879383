/*
 * Abstracts the current time behind a single Now property.
 */
using System;

namespace TelreRex.Play;

public interface ICurrentTimeProvider
{
    DateTime Now { get; }
}
