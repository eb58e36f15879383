/*
 * Request bodies for fetching all persons, optionally with photos, or only chosen IDs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
	public class GetAllPersonsRequest
	{
		[JsonProperty("need_photo")]
		public bool NeedPhoto { get; set; }
	}

	public class GetPersonsRequest
	{
		[JsonProperty("ids", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<string> PersonIDs { get; set; }
	}
}
