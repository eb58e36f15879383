/*
 * Data contract resolver that maps types to XML names when writing and maps names back to types
 * when reading. When writing, the built-in resolver is tried first, then the known-types
 * dictionary, which writes a type under its simple name, then the widget service, which writes a
 * widget type under its Tag. All custom names use an empty namespace. Reading tries the same
 * sources in the same order and finally returns the declared type.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace TelreRex.Client.Models;

public class TypeResolver : DataContractResolver
{
    private readonly IWidgetService _widgetService;
    private readonly KnownTypesDictionary _knownTypesDictionary;
    private readonly XmlDictionary _dictionary;
    /// <summary>
    /// The empty namespace string is added to the dictionary once and shared by every custom name.
    /// </summary>
    private readonly XmlDictionaryString _emptyNamespace;

    public TypeResolver(IWidgetService widgetService, KnownTypesDictionary knownTypesDictionary)
    {
        _widgetService = widgetService;
        _knownTypesDictionary = knownTypesDictionary;
        _dictionary = new XmlDictionary();
        _emptyNamespace = _dictionary.Add(string.Empty);
    }

    public override bool TryResolveType(Type? type, Type declaredType, DataContractResolver? knownTypeResolver, out XmlDictionaryString? typeName, out XmlDictionaryString? typeNamespace)
    {
        if (knownTypeResolver!.TryResolveType(type!, declaredType, null, out typeName, out typeNamespace))
        {
            return true;
        }

        if (_knownTypesDictionary.IsKnownType(type!, declaredType))
        {
            // An entry already in the dictionary is reused, so each name is added only once.
            if (!_dictionary.TryLookup(type!.Name, out typeName))
            {
                typeName = _dictionary.Add(type!.Name);
            }
            typeNamespace = _emptyNamespace;
            return true;
        }

        // Widgets are matched by exact type, and the first matching descriptor is used.
        var descriptors = _widgetService.AvailableWidgets.FirstOrDefault(desc => desc.WidgetType == type);

        if (descriptors != null)
        {
            // The Tag becomes the written name; ResolveName maps that Tag back to the widget type
            // when reading.
            if (!_dictionary.TryLookup(descriptors.Tag, out typeName))
            {
                typeName = _dictionary.Add(descriptors.Tag);
            }
            typeNamespace = _emptyNamespace;
            return true;
        }

        return false;
    }

    public override Type? ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver? knownTypeResolver)
    {
        // Widgets are read back by their Tag, the name they are written under. An unresolved name
        // falls back to the declared type instead of failing.
        return knownTypeResolver!.ResolveName(typeName, typeNamespace, declaredType, null) 
               ?? _knownTypesDictionary.ResolveName(typeName, typeNamespace, declaredType)
               ?? _widgetService.AvailableWidgets.FirstOrDefault(desc => desc.Tag == typeName)?.WidgetType 
               ?? declaredType;
    }
}
