/*
 * Lists three object map view modes; Default is zero, the default value.
 */
namespace TelreRex.ObjectMap
{
	public enum ObjectMapViewMode
	{
		Default,
		Old,
		Zones
	}
}
