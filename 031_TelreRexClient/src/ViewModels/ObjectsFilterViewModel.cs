using System;
using TelreRex.Client.Models.Analytics;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The check list of object classes of an events list or of a search's settings.
    /// </summary>
    public class ObjectsFilterViewModel : TypesFilterViewModel
    {
        protected override string GetName(Type type) => ObjectTypeDefaultNames.GetName(type);
    }
}
