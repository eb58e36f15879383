using System.Collections;
using System.Reflection;

namespace TelreRex.Analytics.Core.Diagnostic;

/// <summary>
/// The diagnostic tree of an object, read by reflection. An object whose type marks members with
/// [Diagnostic] shows those members, any other object all its public properties. A member holding
/// a simple value (number, text, time, enum) is a property; one holding a list is a named
/// collection of objects; one holding any other object is a nested object, named after that
/// object's type. The tree goes no deeper than MaxDepth objects.
/// </summary>
public sealed class DiagnosticInfo : IDiagnosticInfo
{
    private DiagnosticInfo(string name, IReadOnlyList<(string Name, object? Value)> properties,
        IReadOnlyList<IDiagnosticInfo> nestedObjects, IReadOnlyList<(string Name, IReadOnlyList<IDiagnosticInfo> Objects)> nestedCollections)
    {
        Name = name;
        Properties = properties;
        NestedObjects = nestedObjects;
        NestedCollections = nestedCollections;
    }

    public string Name { get; }
    public IReadOnlyList<(string Name, object? Value)> Properties { get; }
    public IReadOnlyList<IDiagnosticInfo>? NestedObjects { get; }
    public IReadOnlyList<(string Name, IReadOnlyList<IDiagnosticInfo> Objects)>? NestedCollections { get; }

    private const int MaxDepth = 6;

    public static IDiagnosticInfo Create(object target) => Create(target, 1);

    private static IDiagnosticInfo Create(object target, int depth)
    {
        var properties = new List<(string, object?)>();
        var nested = new List<IDiagnosticInfo>();
        var collections = new List<(string, IReadOnlyList<IDiagnosticInfo>)>();

        foreach (var (name, value) in depth > MaxDepth ? Enumerable.Empty<(string, object?)>() : ReadMembers(target))
        {
            if (value is null || IsSimple(value.GetType()))
                properties.Add((name, value));
            else if (value is IEnumerable items)
                collections.Add((name, items.Cast<object>().Where(item => item != null).Select(item => Create(item, depth + 1)).ToArray()));
            else
                nested.Add(Create(value, depth + 1));
        }

        return new DiagnosticInfo(target.GetType().Name, properties, nested, collections);
    }

    private static IEnumerable<(string Name, object? Value)> ReadMembers(object target)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var type = target.GetType();
        var marked = type.GetProperties(flags).Cast<MemberInfo>().Concat(type.GetFields(flags))
            .Select(member => (Member: member, Attribute: member.GetCustomAttribute<DiagnosticAttribute>()))
            .Where(x => x.Attribute != null)
            .ToArray();

        if (marked.Length > 0)
            return marked.Select(x => (x.Attribute!.DisplayName ?? x.Member.Name, Read(x.Member, target)));

        return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .Select(p => (p.Name, Read(p, target)));
    }

    private static object? Read(MemberInfo member, object target)
    {
        try
        {
            return member switch
            {
                PropertyInfo property => property.GetValue(target),
                FieldInfo field => field.GetValue(target),
                _ => null,
            };
        }
        catch (Exception e)
        {
            return e.GetBaseException().Message;
        }
    }

    private static bool IsSimple(Type type) =>
        type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
        || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
}
