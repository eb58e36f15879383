/*
 * Keeps base types paired with their derived types and answers lookups over the derived types of
 * every descriptor, either by exact type or by simple name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.Models;

public class KnownTypeDescriptor
{
    public Type BaseType { get; }
    public Type[] InheritedTypes { get; }

    public KnownTypeDescriptor(Type baseType, params Type[] inheritedTypes)
    {
        BaseType = baseType;
        InheritedTypes = inheritedTypes;
    }
}

public class KnownTypesDictionary
{
    private readonly List<KnownTypeDescriptor> _descriptors = new List<KnownTypeDescriptor>();

    public KnownTypesDictionary(params KnownTypeDescriptor[] descriptors)
    {
        _descriptors.AddRange(descriptors);
    }

    public void AddDescriptors(params KnownTypeDescriptor[] descriptors)
    {
        _descriptors.AddRange(descriptors);
    }

    /// <summary>
    /// declaredType is not consulted: a type counts as known if it is listed as an inherited type
    /// in any descriptor.
    /// </summary>
    public bool IsKnownType(Type type, Type declaredType)
    {
        return _descriptors.SelectMany(desc => desc.InheritedTypes).Any(inheritedType => inheritedType == type);
    }

    /// <summary>
    /// Matches on Name alone, ignoring namespace and declared type, so the first listed type with
    /// that simple name wins; null when nothing matches.
    /// </summary>
    public Type? ResolveName(string typeName, string typeNamespace, Type declaredType)
    {
        return _descriptors.SelectMany(desc => desc.InheritedTypes).FirstOrDefault(inheritedType => inheritedType.Name == typeName);
    }
}
