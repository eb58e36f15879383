using System;
using System.Linq;
using ConfigGUI.ViewModel.EditChannelModules;
using JetBrains.Annotations;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    /// <summary>
    /// Автомобильный номер. Включает в себя цифры номера и двухбуквенный код страны.
    /// </summary>
    public class CarNumber : NotifyObject, IEquatable<CarNumber>
    {
        private string _number;

        private Country _country;

        /// <summary>
        /// Модельная строка номера.
        /// </summary>
        public string Number
        {
            get => _number;
            set => RaisePropertyChanged(ref _number, value);
        }
        /// <summary>
        /// Страна номера
        /// </summary>
        public Country Country
        {
            get => _country;
            set => RaisePropertyChanged(ref _country, value);
        }

        public CarNumber()
        {
            Number = string.Empty;
            this.Country = AvailableCountries.Default;
        }

        /// <summary>
        /// Автомобильный номер.
        /// </summary>
        /// <param name="number">Строка с цифрами номера.</param>
        /// <param name="country">Двухбуквенный код страны.</param>
        public CarNumber([NotNull] string number, [NotNull] string country)
        {
            // Number is normalized to upper-case Latin with '|' separators dropped; the country
            // must be one of AvailableCountries.All.
            SetNumber(number);
            SetCountry(country);
        }

        /// <summary>
        /// Цифры автомобильного номера.
        /// </summary>
        /// <param name="number">Строка с цифрами номера.</param>
        public void SetNumber([NotNull] string number)
        {
            Number = number ?? throw new ArgumentNullException(nameof(number));
            // Normalizes so that, for example, Cyrillic "а123вс" becomes "A123BC" and compares
            // equal to the Latin spelling.
            Number = ConverterToUpperLatin.ConvertToUpperLatinWithoutSeparator(Number);
        }

        /// <summary>
        ///  Двухбуквенный код страны.
        /// </summary>
        /// <param name="country">Двухбуквенный код страны.</param>
        public void SetCountry([NotNull] string country)
        {
            if (country == null) throw new ArgumentNullException(nameof(country));
            if (country.Length != 2) throw new ArgumentOutOfRangeException(nameof(country));

            string validCountry = ConverterToUpperLatin.ConvertToUpperLatinWithoutSeparator(country);
            // First throws InvalidOperationException when the code is not in
            // AvailableCountries.All, e.g. "DE".
            Country = AvailableCountries.All!.First(x => x.TwoAlphaName == validCountry);
        }

        /// <summary>
        /// Задайте страну из доступных. Остальные страны запрещены.
        /// </summary>
        public void SetCountry([NotNull] Country country)
        {
            if (country == null) throw new ArgumentNullException(nameof(country));
            // Matches by reference against the shared instances, so a newly constructed country
            // object is rejected even with a listed code.
            Country = AvailableCountries.All!.First(x => x == country);
        }

        /// <summary>
        /// Возвращает сформированный текст автомобильного номера.
        /// </summary>
        public string Readable => GetFormat(Number, Country.TwoAlphaName);

        /// <summary>
        /// Вернет читаемый номер с кодом страны в разделении по частям.
        /// </summary>
        /// <param name="number">Рабочая строка номера.</param>
        /// <param name="country">Двух буквенный код страны.</param>
        /// <returns></returns>
        public static string GetFormat(string number, string country)
        {
            // Plain concatenation with no separator, e.g. "A123BC" and "RU" give "A123BCRU".
            return number + country;
        }

        public bool Equals(CarNumber other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Country is compared by code, so this throws if either side has a null Country.
            return
                _number == other._number &&
                _country.TwoAlphaName == other._country.TwoAlphaName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CarNumber) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((_number != null ? _number.GetHashCode() : 0) * 397) ^
                       (_country != null ? _country.GetHashCode() : 0);
            }
        }
    }
}
