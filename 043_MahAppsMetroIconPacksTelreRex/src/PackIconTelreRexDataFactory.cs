using System;
using System.Collections.Generic;
using System.Linq;

namespace MahApps.Metro.IconPacks.TelreRex
{
    /// <summary>
    /// The path data of each kind, built on first use. The icons' drawings are not part of this
    /// code: every kind has a blank path, which draws nothing.
    /// </summary>
    public static class PackIconTelreRexDataFactory
    {
        public static Lazy<IDictionary<PackIconTelreRexKind, string>> DataIndex { get; } =
            new(() => Enum.GetValues<PackIconTelreRexKind>().ToDictionary(kind => kind, _ => string.Empty));
    }
}
