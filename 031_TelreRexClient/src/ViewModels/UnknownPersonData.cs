using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The "unknown person" choice of a person list: no record and no ID.
    /// </summary>
    public sealed class UnknownPersonData : PersonInfoViewModel
    {
        public override string Readable => Global.Language.UnknownPeople;
    }
}
