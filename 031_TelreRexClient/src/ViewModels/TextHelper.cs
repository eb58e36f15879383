using System.Text;

namespace TelreRex.Client.ViewModels
{
    public static class TextHelper
    {
        /// <summary>
        /// Drops the white space (the line breaks of AppendLine) at the end of the text, in place.
        /// </summary>
        public static StringBuilder TrimEnd(StringBuilder sb)
        {
            var length = sb.Length;
            while (length > 0 && char.IsWhiteSpace(sb[length - 1]))
                length--;
            sb.Length = length;
            return sb;
        }
    }
}
