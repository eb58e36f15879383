namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Settings of the map views that a selected map offers; its callers read no member yet.
	/// </summary>
	public class ObjectMapsSettings
	{
	}
}
