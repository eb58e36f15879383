using System.Linq;
using System.Collections.Generic;

namespace TelreRex.UICommon
{
	/// <summary>
	/// Contains methods for providing unique names.
	/// </summary>
	public static class UniqueNameHelper
	{
		/// <summary>
		/// Returns a unique new name.
		/// </summary>
		public static string GetUniqueName(this IReadOnlyCollection<string> names, string wantedName, string format = "{0} ({1})")
		{
			// If there is no item with wantedName, just return it
			if (names.All(name => name != wantedName))
				return wantedName;
			
			// Otherwise a counter will need to be found
			int counter = 1;
			// The candidate is rebuilt for each name and compared case-sensitively. With names "A"
			// and "A (1)", the loop stops at counter 2.
			while (names.Any(name => name == string.Format(format, wantedName, counter)))
				counter++;
			
			// The first free candidate is formatted again here, so it must be the same string the
			// loop just checked.
			return string.Format(format, wantedName, counter);
		}
	}
}
