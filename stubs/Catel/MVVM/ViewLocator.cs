// Stands in for Catel's Catel.MVVM.ViewLocator: finds the view by the naming convention, "ViewModels" in
// the namespace becoming "Views" and the "ViewModel" suffix becoming "View", "Window", "Control" or
// nothing, in any loaded assembly.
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
        var namespaces = new[] { viewModelType.Namespace?.Replace("ViewModels", "Views"), viewModelType.Namespace }.Distinct();
        var candidates = namespaces.SelectMany(ns => Suffixes.Select(suffix => $"{ns}.{baseName}{suffix}"))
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
