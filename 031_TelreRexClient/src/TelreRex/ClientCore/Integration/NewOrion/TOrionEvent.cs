using Newtonsoft.Json;

namespace TelreRex.ClientCore.Integration.NewOrion
{

	public class TOrionEvent
	{
		[JsonProperty("Description")]
		public string Description { get; set; }
	}

}
