/*
 * Normalises a plate or country string. It upper-cases the string, drops every '|' separator and
 * replaces Cyrillic letters that look like Latin ones with those Latin letters, leaving any other
 * character unchanged. For example, "ав|123" becomes "AB123".
 */
using System.Collections.Generic;
using System.Linq;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    internal static class ConverterToUpperLatin
    {
        private static char ConvertCyrillicCharToLatin(char convertedChar)
        {
            if (replaceChars.ContainsKey(convertedChar))
                return replaceChars[convertedChar];
            return convertedChar;
        }

        public static string ConvertToUpperLatinWithoutSeparator(string convertedString)
        {
            var chars = convertedString.ToUpper().ToCharArray();
            return new string(
                chars
                .Where(x => x != '|')
                .Select(x => ConvertCyrillicCharToLatin(x))
                .ToArray()
                );
        }

        /// <summary>
        /// Keys are upper-case only, so lookups match only after ToUpper has run. Letters absent
        /// from the table pass through unchanged.
        /// </summary>
        private static Dictionary<char, char> replaceChars = new Dictionary<char, char>()
        {
            ['А'] = 'A',
            ['В'] = 'B',
            ['Х'] = 'X',
            ['У'] = 'Y',
            ['Н'] = 'H',
            ['К'] = 'K',
            ['С'] = 'C',
            ['М'] = 'M',
            ['Т'] = 'T',
            ['Р'] = 'P',
            ['О'] = 'O',
            ['Е'] = 'E',
        };
    }
}
