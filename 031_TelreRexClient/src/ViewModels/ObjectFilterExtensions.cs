/*
 * Supplies the classified object types offered in the objects filter view model and keeps the
 * types the filter's IsNeed accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public static class ObjectFilterExtensions
{
        public static IReadOnlyList<Type> GetObjectTypesForFilterViewModel()
        {
            // Copied into an array so callers get a fixed list.
            return KnownObjectTypes.ClassifiedObjectTypes.ToArray();
        }

        public static IEnumerable<Type> GetObjectTypesForSearch(this IElementFilter filter,
            IEnumerable<Type> allObjectTypes)
        {
            return allObjectTypes.Where(filter.IsNeed);
        }
    }
