/*
 * Wraps a data object with a save operation; the out modifier makes TData covariant.
 */
namespace TelreRex.Configurator.SDK.Config;

public interface IDataModel<out TData>
{
    TData Data { get; }
    void Save();
}
