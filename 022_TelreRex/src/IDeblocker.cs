/*
 * Processes a non-null image list, optionally with stream statistics, and can be reset.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

namespace TelreRex {
	interface IDeblocker {
		void Process([NotNull] IReadOnlyList<TelreRexImage> images, [CanBeNull] TelreRexStreamStatistics streamStatistics = null);

		void Reset();
	}
}
