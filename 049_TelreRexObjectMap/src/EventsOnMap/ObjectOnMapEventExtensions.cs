using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.EventsOnMap
{
	public static class ObjectOnMapEventExtensions
	{
		/// <summary>
		/// Whether the event came from the camera or pin with this marker; a stub, whose marker is
		/// empty, matches nothing.
		/// </summary>
		public static bool Matches(this IObjectOnMapEvent eventOnMap, Marker marker) =>
			eventOnMap is IMarked marked && marked.Marker != Marker.Empty && marked.Marker == marker;
	}
}
