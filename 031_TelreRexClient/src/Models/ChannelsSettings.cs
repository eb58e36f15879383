/*
 * Data-contract models for channel sorting settings: an array of property name and sort direction
 * pairs.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
		[DataContract(Namespace = "", Name = "ChannelsSettings")]
		public class ChannelsSettings: NotifyObject
		{
				/// <summary>
				/// Empty only when built with new; DataContractSerializer skips initializers, so a
				/// missing element deserializes as null.
				/// </summary>
				[DataMember(Name = "SortPropertyDirections")]
				public SortPropertyDirection[] SortPropertyDirections { get; set; } = Array.Empty<SortPropertyDirection>();
		}

		[DataContract(Namespace = "", Name = "SortPropertyDirection")]
		public class SortPropertyDirection
		{
				[DataMember(Name = "SortDirection")]
				public ListSortDirection SortDirection { get; set; }
				[DataMember(Name = "PropertyName")]
				public string PropertyName { get; set; } = string.Empty;
		}
}
