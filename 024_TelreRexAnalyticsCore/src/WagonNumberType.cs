/*
 * Kinds of wagon number, with Unknown as the default zero value.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;

namespace TelreRex.Analytics.Core;

public enum WagonNumberType
{
    Unknown,
    Cargo,
    Passenger,
    Wagon,
    Loco,
}
