/*
 * Camera model descriptions, readable as a whole list or by model index.
 */
using System.Collections.Generic;

namespace TelreRex.IPCamsDesc
{
	public interface ICameraModelDescriptions
	{
		CameraModelDescription GetModelFor(int modelIndex);

		IReadOnlyList<CameraModelDescription> Models { get; }
	}
}
