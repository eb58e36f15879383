/*
 * Request and data types for finding parking records and managing parking groups; the requests
 * pass their AuthorizedUser to the base constructor.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public class FindParkingRequest : AuthorizedRequest
	{
		public DateTime? StartTime { get; set; }
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// Entries are nullable Guids, so the list itself can contain null.
		/// </summary>
		public IReadOnlyList<Guid?> Groups { get; set; }
		public IReadOnlyList<string> Numbers { get; set; }
		/// <summary>
		/// Nullable like the other filters here, so each one can be left unset.
		/// </summary>
		public bool? OrderByDescending { get; set; }
		public int?  Count { get; set; }
		public Guid? TraceID { get; set; }

		public FindParkingRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class GetAllParkingGroupsRequest : AuthorizedRequest
	{
		public GetAllParkingGroupsRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class GetParkingRequest : AuthorizedRequest
	{
		public IReadOnlyList<Guid> Parkings { get; set; }

		public GetParkingRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	/// <summary>
	/// Not an AuthorizedRequest, so it carries no user.
	/// </summary>
	public class GetEnterTraceRequest
	{
		public string Number   { get; set; }
		public string Country  { get; set; }
		public Guid?  ParkingID { get; set; }
	}

	public class ParkingGroup
	{
		public Guid ID { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// Inherits Name from AddParkingGroupRequest and adds the ID of the group to change.
	/// </summary>
	public class EditParkingGroupRequest : AddParkingGroupRequest
	{
		public Guid ID { get; set; }

		public EditParkingGroupRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class AddParkingGroupRequest : AuthorizedRequest
	{
		public string Name { get; set; }

		public AddParkingGroupRequest(AuthorizedUser user) : base(user)
		{
		}
	}
}
