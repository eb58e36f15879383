using System.Reflection;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// A test's server-side interface: each call goes to the handler given under the member's name.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private IReadOnlyDictionary<string, Func<object?[], object?>> _handlers = null!;

    public static T Of(IReadOnlyDictionary<string, Func<object?[], object?>> handlers)
    {
        var fake = Create<T, Fake<T>>();
        ((Fake<T>)(object)fake)._handlers = handlers;
        return fake;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        => _handlers.TryGetValue(targetMethod!.Name, out var handler) ? handler(args!) : throw new NotSupportedException(targetMethod.Name);
}
