// Stands in for Catel's Catel.MVVM.ViewLocator: finds the view by the naming convention, "ViewModels" in
// the namespace becoming "Views" or "Controls" (the client's controls stand in TelreRex.Client.Controls,
// also for the view models of TelreRex.Client.ViewModels' sub-namespaces) and the "ViewModel" suffix
// becoming "View", "Window", "Control" or nothing, in any loaded assembly.
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Catel.MVVM;

public class ViewLocator : IViewLocator
{
    private static readonly string[] Suffixes = ["View", "", "Window", "Control"];

    private readonly ConcurrentDictionary<Type, Type> _views = new();

    public Type ResolveView(Type viewModelType) => _views.GetOrAdd(viewModelType, FindView);

    private static Type FindView(Type viewModelType)
    {
        var name = viewModelType.Name.Split('`')[0];
        var baseName = name.EndsWith("ViewModel", StringComparison.Ordinal) ? name[..^"ViewModel".Length] : name;
        var ns = viewModelType.Namespace ?? "";
        var root = ns.Contains(".ViewModels") ? ns[..ns.IndexOf(".ViewModels", StringComparison.Ordinal)] : ns;
        var namespaces = new[] { ns.Replace("ViewModels", "Views"), ns, root + ".Controls" }.Distinct();
        var candidates = namespaces.SelectMany(n => Suffixes.Select(suffix => $"{n}.{baseName}{suffix}"))
            .Where(candidate => candidate != viewModelType.FullName).ToArray();
        var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
        {
            try
            {
                return a.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }).ToArray();
        return candidates.Select(candidate => types.FirstOrDefault(t => t.FullName == candidate)).FirstOrDefault(t => t != null)
            ?? types.FirstOrDefault(t => t.Name == baseName + "View" && t.Namespace?.EndsWith("Views", StringComparison.Ordinal) == true);
    }
}
