using TelreRex.Client.SDK;

namespace TelreRex.Client;

/// <summary>
/// Finds the server plug-ins: the classes that implement IServerPlugin in the assemblies of the
/// program's folder (each plug-in assembly is built beside the exe).
/// </summary>
internal sealed class PluginLoader
{
    public IReadOnlyList<Type> ServerPlugins { get; private set; } = [];

    public void Load()
    {
        AssemblyHelper.LoadAllAssembliesInFolder(AppContext.BaseDirectory);

        ServerPlugins = AssemblyHelper.GetAllImplementingInterface<IServerPlugin>().ToArray();
    }

    public static IServerPlugin GetExport(Type pluginType) => (IServerPlugin)Activator.CreateInstance(pluginType)!;
}
