using System;
using TelreRex.Client.SDK;


namespace TelreRex.Client.Models
{
    /// <summary>
    /// Pairs a Gender value with its display name, which is fixed at construction and never
    /// changes.
    /// </summary>
    public class GenderType : NotifyObject
    {
        public Gender Gender { get; }

        public string GenderName { get; }

        public GenderType(Gender gender)
        {
            Gender = gender;
            GenderName = GetName(gender);
        }

        private static string GetName(Gender gender)
        {
            switch (gender)
            {
                case Gender.Female:
                    return "Женщина";

                case Gender.Male:
                    return "Мужчина";
                case Gender.Unspecified:
                    return "Нет данных";
                default:
                    // Any Gender value other than the three listed throws, so a newly added enum
                    // member must get a name here first.
                    throw new ArgumentOutOfRangeException(nameof(gender), gender, null);
            }
        }
    }
}
