/*
 * Turns a text into sentence case for use in validation messages.
 */
using System.Text.RegularExpressions;

namespace ConfigGUI.Model.Analytics.Validators
{
    public static class StringDescription
    {
        /// <summary>
        /// Делает первую букву строки заглавной
        /// </summary>
        /// <param name="sourcestring"></param>
        /// <returns></returns>
        public static string ToSentence(this string sourcestring)
        {
            // Lowercasing first means only the matched characters end up in capitals.
            string target = sourcestring.ToLower();

            // Matches the first word character, or a full stop with its following whitespace and
            // the next character. Uppercasing the whole match turns "NORMAL VIEW. SIDE" into
            // "Normal view. Side".
            Regex rx = new Regex(@"(^\w)|\.\s+(.)", RegexOptions.ExplicitCapture);

            return rx.Replace(target, s => s.Value.ToUpper());
        }
    }
}
