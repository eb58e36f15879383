/*
 * Immutable inclusive range of DominationVersion values, where a null bound leaves that side open
 * and both null means any version. Parse reads text such as "*", a single version, or
 * "min:max"/"min-max" with optional open sides, and turns each side into a version with
 * Version_Parse. Contains checks a version against both bounds through CompareTo, which compares
 * component by component and skips components it treats as undefined. Equality and hashing are by
 * value over the two bounds.
 */
using System;
using System.Text.RegularExpressions;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Utils;

namespace TelreRex.IPCamsDesc
{
    public class VersionsRange
    {
        /// <summary>
        /// Нижняя граница
        /// </summary>
        public DominationVersion MinVersion { get; }

        /// <summary>
        /// Верхняя граница
        /// </summary>
        public DominationVersion MaxVersion { get; }

        /// <summary>
        /// Версия задана неограничено
        /// </summary>
        public bool IsAny => MinVersion == null && MaxVersion == null;

        /// <summary>
        /// Версия выходят за допустимые пределы (не может встречаться)
        /// </summary>
        public bool IsNone => MinVersion != null && MaxVersion != null && CompareTo(MinVersion, MaxVersion) == 1;

        /// <summary>
        /// A shared open range; Parse builds its own (null, null) instance, which still equals Any
        /// by value.
        /// </summary>
        public static readonly VersionsRange Any = new VersionsRange(null, null);
        public VersionsRange(DominationVersion minVersion, DominationVersion maxVersion)
        {
            MinVersion = minVersion;
            MaxVersion = maxVersion;
        }

        protected bool Equals(VersionsRange other)
        {
            // Static object.Equals makes two null bounds equal, and DominationVersion's equality
            // decides otherwise.
            return Equals(MinVersion, other.MinVersion) && Equals(MaxVersion, other.MaxVersion);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a range of a derived type never equals a base
            // one.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((VersionsRange)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing, and a
                // null bound hashes as 0.
                return ((MinVersion?.GetHashCode() ?? 0) * 397) ^ (MaxVersion?.GetHashCode() ?? 0);
            }
        }

        // формат: "1.0.96.12:1.0.99.12"
        static readonly Regex VersionRangeRegex = new Regex(@"(?<minver>(\d|\.|\*)*)[\:\-](?<maxver>(\d|\.|\*)*)", RegexOptions.Compiled);
        public static bool operator ==(VersionsRange left, VersionsRange right)
        {
            // Static object.Equals handles null on either side before calling the override, so
            // comparing with null does not throw.
            return Equals(left, right);
        }

        public static bool operator !=(VersionsRange left, VersionsRange right)
        {
            return !Equals(left, right);
        }


        public override string ToString()
        {
            if (IsAny)
                return "*";
            if (MinVersion == MaxVersion)
                return MinVersion.ToString();
            // An open side prints as "*", so a range from 1.0 with no upper bound prints as 1.0's
            // text followed by "-*".
            return (MinVersion?.ToString() ?? "*") + '-' + (MaxVersion?.ToString() ?? "*");
        }

        public static VersionsRange Parse(string s)
        {
            // Empty, null or "*" gives an unbounded range.
            if (string.IsNullOrEmpty(s) || s == "*")
                return new VersionsRange(null, null);
            // Without a separator the single version becomes both bounds, so "1.0.96" matches only
            // that version.
            if (s.IndexOfAny(new []{':', '-'}) < 0)
            {
                var v = Version_Parse(s);
                return new VersionsRange(v, v);
            }
            var match = VersionRangeRegex.Match(s);
            if (!match.Success)
                throw new FormatException("Неверный формат записи диапазона версий в строке \"" + s + "\"");

            var miver = match.Groups["minver"].Value;
            var min = string.IsNullOrEmpty(miver) || miver == "*" ? null : Version_Parse(miver);
            var maver = match.Groups["maxver"].Value;
            var max = string.IsNullOrEmpty(maver) || maver == "*" ? null : Version_Parse(maver);

            return new VersionsRange(min, max);
        }

        /// <summary>
        /// У версии должно быть указано major и minor 
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        private static DominationVersion Version_Parse(string s)
        {
            // Up to four dot-separated parts are read, and an empty or "*" part counts as unset.
            var tokenizer = new StringTokenizer(s);
            var majorStr = tokenizer.GetTokenOrReminder('.');
            var minorStr = tokenizer.GetTokenOrReminder('.');
            var buildStr = tokenizer.GetTokenOrReminder('.');
            var revisionStr = tokenizer.GetTokenOrReminder('.');

            // int.Parse throws on text that is not a number or does not fit in an int.
            Func<string, int?> parse = arg => (string.IsNullOrEmpty(arg) || arg == "*") ? null : (int?)int.Parse(arg);

            var major = parse(majorStr);
            var minor = parse(minorStr);
            var build = parse(buildStr);
            var revision = parse(revisionStr);
            // "1.2.*" becomes Version(1, 2), while "1.*" throws because its minor part is unset.
            if(major == null || minor == null)
                throw new FormatException("Неверный формат записи версии в строке \"" + s + "\": major и minor должны быть заданы.");

            if (revision != null)
            {
                // A revision without a build, as in "1.2.*.4", is rejected because System.Version
                // cannot hold that shape.
                if (build == null)
                    throw new FormatException("Неверный формат записи версии в строке \"" + s + "\": build должен быть задан.");
                return new DominationVersion(new Version(major.Value, minor.Value, build.Value, revision.Value));
            }
            if (build != null)
                return new DominationVersion(new Version(major.Value, minor.Value, build.Value));
            return new DominationVersion(new Version(major.Value, minor.Value));
        }


        /// <summary>
        /// Проверяет, входит ли указанная версия в границы диапазона
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool Contains(DominationVersion version)
        {
            if (IsAny)
                return true;
            if (MinVersion != null && CompareTo(version, MinVersion) == -1)
                return false;
            if (MaxVersion != null && CompareTo(version, MaxVersion) == 1)
                return false;
            return true;
        }

        /// <summary>
        /// Сравнение версий: -1 - версия меньше, 0 - равно, +1 - больше
        /// </summary>
        /// <param name="version1"></param>
        /// <param name="version2"></param>
        /// <returns></returns>
        private static int CompareTo(DominationVersion version1, DominationVersion version2)
        {
            // The first component that compares as defined and different decides; if every
            // component is equal or undefined, the result is 0.
            return Compare(version1.Major, version2.Major) ??
                Compare(version1.Minor, version2.Minor) ??
                Compare(version1.Build, version2.Build) ??
                Compare(version1.Revision, version2.Revision) ?? 0;
        }

        // -1 - one версия меньше чем two
        private static int? Compare(int value1, int value2)
        {
            if (value1 == -1 || value2 == -1)
                return null; // считаем что подходит (сравнение не определено)
            if (value1 != value2)
            {
                return value1 > value2 ? 1 : -1;
            }
            return null; // значения совпали - продолжаем детализовывать.
        }
    }
}
