using System.Globalization;
using JetBrains.Annotations;

namespace TelreRex;

/// <summary>
/// Array index segments of setting keys: "[3]" in "video.input.[3].name". "[]" marks, in a
/// ServerSetting name, an indexer that takes any index.
/// </summary>
internal static class TokenHelper
{
	public static bool IsArrayIndexToken([CanBeNull] this string token)
		=> token != null && token.Length >= 2 && token[0] == '[' && token[^1] == ']' && token.AsSpan(1, token.Length - 2).IndexOfAnyExceptInRange('0', '9') < 0;

	public static bool TryParseArrayIndexToken([CanBeNull] string token, int min, int max, out int index)
	{
		index = -1;
		if (!token.IsArrayIndexToken() || token!.Length == 2)
			return false;
		return int.TryParse(token.AsSpan(1, token.Length - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index) && index >= min && index <= max;
	}

	public static IReadOnlyList<T> InsertAt<T>([NotNull] this IReadOnlyList<T> list, int index, T item)
	{
		var result = new List<T>(list);
		result.Insert(index, item);
		return result;
	}
}
