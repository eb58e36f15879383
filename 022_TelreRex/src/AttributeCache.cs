/*
 * Memoizes two reflection lookups for one attribute type: the runtime properties of a type, and
 * the TAttribute on each property, or its absence. Both dictionaries sit behind one lock, so one
 * instance can be shared across threads, and reflection runs only on a key's first lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using JetBrains.Annotations;

namespace TelreRex;

internal class AttributeCache<TAttribute>
    where TAttribute : Attribute
{
    #region Private members

    private readonly object _syncRoot = new object();
    private readonly Dictionary<Type, IReadOnlyList<PropertyInfo>> _typeProps = new Dictionary<Type, IReadOnlyList<PropertyInfo>>();
    private readonly Dictionary<PropertyInfo, TAttribute> _propAttributes = new Dictionary<PropertyInfo, TAttribute>();

    #endregion

    #region Public methods

    [NotNull]
    [ItemNotNull]
    public IReadOnlyList<PropertyInfo> GetTypeProperties([NotNull] Type type)
    {
        lock (_syncRoot)
        {
            if (!_typeProps.TryGetValue(type, out IReadOnlyList<PropertyInfo>? propDesc))
            {
                _typeProps[type] = propDesc = type.GetRuntimeProperties().ToArray();
            }
            return propDesc;
        }
    }

    [CanBeNull]
    public TAttribute? GetPropertyAttribute([NotNull] PropertyInfo property)
    {
        lock (_syncRoot)
        {
            // A property without the attribute is stored with null, so negative results are cached
            // too and later calls hit TryGetValue.
            if (!_propAttributes.TryGetValue(property, out TAttribute? attr))
            {
                _propAttributes[property] = attr = property.GetCustomAttribute<TAttribute>();
            }
            return attr;
        }
    }

    #endregion
}
