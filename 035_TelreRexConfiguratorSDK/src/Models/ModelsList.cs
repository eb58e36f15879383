/*
 * Wraps an array of untyped objects that is set once in the constructor and exposed read-only by
 * reference.
 */
namespace TelreRex.Configurator.SDK.Models
{
    // ReSharper disable once UnusedType.Global
    public class ModelsList
    {
        public object[] Objects { get; }

        public ModelsList(object[] objects)
        {
            Objects = objects;
        }
    }
}
