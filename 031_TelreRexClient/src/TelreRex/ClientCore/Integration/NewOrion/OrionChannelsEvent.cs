using Newtonsoft.Json;

namespace TelreRex.ClientCore.Integration.NewOrion
{
	public class OrionChannelsEvent
	{
		[JsonProperty("Event")]
		public TOrionEvent? Event { get; set; }

		[JsonProperty("Marker")]
		public string Marker { get; set; }
	}
}
