/*
 * Pairs a macro's numeric ID with its name.
 */
using JetBrains.Annotations;

namespace TelreRex
{
	internal struct TelreRexMacrosHeader
	{
		public readonly int ID;
		public readonly string Name;

		public TelreRexMacrosHeader(int id, [NotNull] string name)
		{
			ID = id;
			Name = name;
		}
	}
}
