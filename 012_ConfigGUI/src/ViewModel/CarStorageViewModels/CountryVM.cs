using System;
using ConfigGUI.ViewModel.EditChannelModules;
using JetBrains.Annotations;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    /// <summary>
    /// ВМ страны машинного номера.
    /// </summary>
    public class CountryVM : NotifyObject
    {
        private Country _country;

        /// <summary>
        /// Двухбуквенное имя страны.
        /// </summary>
        public string TwoAlphaName => Country?.TwoAlphaName;

        /// <summary>
        /// Страна, из списка доступных стран
        /// </summary>
        public Country Country
        {
            get => _country;
            private set => RaisePropertyChanged(ref _country, value);
        }

        /// <param name="country">Страна автомобильного номера</param>
        public CountryVM([NotNull] Country country)
        {
            // A null country is rejected, so TwoAlphaName is null only if this check is removed.
            Country = country ?? throw new ArgumentNullException(nameof(country));
        }
    }
}
