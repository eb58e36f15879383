/*
 * Defines the plate countries as fixed subclasses of Country and exposes one shared instance of
 * each through AvailableCountries. The constructor rejects a code that is null, empty or not
 * exactly two characters long, and a null or empty description. CarNumber.SetCountry accepts only
 * the instances listed in All and finds them with First.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    public abstract class Country
    {
        public string TwoAlphaName { get; }

        public string Name { get; }

        protected Country(
            [NotNull] string twoAlphaName,
            string description)
        {
            if (string.IsNullOrEmpty(twoAlphaName)) throw new ArgumentException("Value cannot be null or empty.", "twoAlphaName");
            if (twoAlphaName.Length != 2) throw new ArgumentOutOfRangeException(nameof(twoAlphaName));
            if (string.IsNullOrEmpty(description))
                throw new ArgumentException(nameof(description));

            TwoAlphaName = twoAlphaName;
            Name = description;
        }
    }

    public class Ru : Country
    {
        public Ru()
            : base("RU", "Россия")
        {
        }
    }

    public class By : Country
    {
        public By()
            : base("BY", "Беларусь")
        {
        }
    }

    public class Kz : Country
    {
        public Kz()
            : base("KZ", "Казахстан")
        {
        }
    }

    public class Ua : Country
    {
        public Ua()
            : base("UA", "Украина")
        {
        }
    }

    public class De : Country
    {
        public De()
            : base("DE", "Германия")
        {
        }
    }

    public class Pl : Country
    {
        public Pl()
            : base("PL", "Польша")
        {
        }
    }

    public class Es : Country
    {
        public Es()
            : base("ES", "Испания")
        {
        }
    }

    public class It : Country
    {
        public It()
            : base("IT", "Италия")
        {
        }
    }

    public static class AvailableCountries
    {
        public static Country Ru { get; } = new Ru();

        public static Country Ua { get; } = new Ua();

        public static Country By { get; } = new By();

        public static Country Kz { get; } = new Kz();

        public static Country De { get; } = new De();

        public static Country Pl { get; } = new Pl();

        public static Country Es { get; } = new Es();

        public static Country It { get; } = new It();

        /// <summary>
        /// Default is the very same instance as Ru. This matters because SetCountry(Country)
        /// matches by reference, so a newly constructed Ru would not be found.
        /// </summary>
        public static Country Default { get; } = Ru;

        /// <summary>
        /// Lists four of the eight countries. Looking up De, Pl, Es or It by code or by instance
        /// through this list makes First throw InvalidOperationException.
        /// </summary>
        public static IReadOnlyList<Country> All { get; } = new List<Country>() { Ru, Ua, By, Kz};

     
    }
}
