/*
 * Flag set of API features; IntegrationApi and IntegrationMoscow can be combined with |.
 */
using System;

namespace TelreRex {
	[Flags]
	public enum DominationApiFeatures {
		None = 0,
		IntegrationApi = 0x1,
		IntegrationMoscow = 0x2
	}
}
