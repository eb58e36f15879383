using System.Windows;
using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A recognized face, named by the person it was recognized as.
    /// </summary>
    public class PersonDrawable : RegionDrawable
    {
        public PersonDrawable(Rect region, PersonInfoViewModel person, string id) : base(id, region)
        {
            Person = person;
        }

        public PersonInfoViewModel Person { get; }

        protected override string Label => Person?.Readable ?? Global.Language.UnknownPeople;
    }
}
