/*
 * Turns a dotted setting key into a list of its parts. Keys that are blank or contain a blank
 * segment are rejected. Accepted part lists are then normalised by Correct before being returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    static class KeyHelper
    {
        /// <summary>
        /// Splitting happens on '.' only, so "a..b" and "a. .b" both fail because of their blank
        /// middle segment. On false, callers must not rely on keyParts.
        /// </summary>
        public static bool TryReadKey([CanBeNull] this string key, [NotNullWhen(true)] out IReadOnlyList<string> keyParts)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                keyParts = null;
                return false;
            }

            keyParts = key.Split('.');
            
            if (keyParts.Count < 1 || keyParts.Any(string.IsNullOrWhiteSpace))
            {
                return false;
            }

            keyParts = Correct(keyParts);
            return true;
        }

        /// <summary>
        /// A one-part key such as "devices" gets "server" placed at index 0. A key whose first part
        /// is "anal" and whose second part passes IsArrayIndexToken gets "channels" inserted at
        /// position 1.
        /// </summary>
        private static IReadOnlyList<string> Correct(IReadOnlyList<string> key)
        {
            if (key.Count == 0) return key;
            if (key.Count == 1) return key.InsertAt(0, "server");

            if (key[0] == "anal" && key[1].IsArrayIndexToken())
            {
                return key.InsertAt(1, "channels");
            }

            return key;
        }
    }
}
