using System;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event or object type offered by a types filter, with its shown name.
    /// </summary>
    public class SelectableType : SelectableElement<Type>
    {
        public string Name { get; init; }
    }
}
