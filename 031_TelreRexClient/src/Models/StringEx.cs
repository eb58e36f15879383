/*
 * Ordinal, case-insensitive substring test; a null source yields false instead of throwing.
 */
using System;

namespace TelreRex.Client.Models;

public static class StringEx
{
	public static bool ContainsIgnoreCase(this string source, string value)
	{
		return source is not null && source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
	}
}
