/*
 * Groups optional include/exclude rules over string values used to filter cars, one rule each for
 * number, country, owner, model, group and color.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class CarFilters
    {
        /// <summary>
        /// Every rule is marked CanBeNull, so code that reads these filters must handle any of them
        /// being absent.
        /// </summary>
        [CanBeNull]
        public IncludeExcludeRule<string> Numbers { get; set; }

        [CanBeNull]
        public IncludeExcludeRule<string> Countries { get; set; }

        [CanBeNull]
        public IncludeExcludeRule<string> Owners { get; set; }

        [CanBeNull]
        public IncludeExcludeRule<string> Models { get; set; }

        [CanBeNull]
        public IncludeExcludeRule<string> Groups { get; set; }

        [CanBeNull]
        public IncludeExcludeRule<string> Colors { get; set; }
    }
}
