/*
 * Builds lists of object class values for selection: all nonzero classes, a known subset, and
 * fixed lists for particular detectors. Each list property builds a new sequence on every access.
 */
using TelreRex.Analytics.SDK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigGUI.Model
{
    public static class KnowObjectClassType
    {
        /// <summary>
        /// Convert.ToInt32 reads each value as an integer so the zero value, which would add no
        /// class to a bitwise combination, is left out.
        /// </summary>
        public static IReadOnlyList<ObjectClassType> ObjectClassTypes =>
            Enum.GetValues(typeof(ObjectClassType))
                .Cast<ObjectClassType>()
                .Where(item => Convert.ToInt32(item) != 0)
                .ToList();
        static IReadOnlyList<ObjectClassType> ExcludeObjectClassTypes =>
            new List<ObjectClassType> { ObjectClassType.UnmovableA, ObjectClassType.Backpack, ObjectClassType.SportBagHandbag };

        /// <summary>
        /// Except removes the three excluded classes and also drops duplicate values; e.g. Backpack
        /// is in ObjectClassTypes but not here.
        /// </summary>
        public static IEnumerable<ObjectClassType> KnowObjectClassTypes => ObjectClassTypes.Except(ExcludeObjectClassTypes);


        public static IEnumerable<ObjectClassType> ObjectClassTypesForArm =>
     new List<ObjectClassType> { ObjectClassType.Human, ObjectClassType.Vehicle, ObjectClassType.Backpack, ObjectClassType.Handbag, ObjectClassType.SportBagHandbag };

        /// <summary>
        /// Combines with | the same five classes that ObjectClassTypesForArm lists; two of them,
        /// Backpack and SportBagHandbag, are excluded from KnowObjectClassTypes.
        /// </summary>
        public static ObjectClassType DefaultClassesInitialArm => ObjectClassType.SportBagHandbag | ObjectClassType.Human | ObjectClassType.Vehicle | ObjectClassType.Backpack | ObjectClassType.Handbag;

        public static IEnumerable<ObjectClassType> ObjectClassTypesForQr =>
            new List<ObjectClassType> { ObjectClassType.Human, ObjectClassType.Vehicle, ObjectClassType.Motobike, ObjectClassType.Bicycle, ObjectClassType.Bus, ObjectClassType.Train };

        public static IEnumerable<ObjectClassType> ObjectClassTypesForPlate =>
         new List<ObjectClassType> { ObjectClassType.Vehicle, ObjectClassType.Motobike, ObjectClassType.Bus };

        /// <summary>
        /// Room control offers only the Human class.
        /// </summary>
        public static IEnumerable<ObjectClassType> ObjectClassTypesForRoomControl =>
            new List<ObjectClassType> { ObjectClassType.Human };
    }
}
