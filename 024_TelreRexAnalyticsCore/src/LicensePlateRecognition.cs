/*
 * Request, filter and data types for searching and editing car and wagon number events, and for
 * managing the car registry: owners, models, colors and groups. Requests derive from
 * AuthorizedRequest and carry the caller; the static Create helpers build requests with an
 * UnknownUser instead. Search filters are made of IncludeExcludeRule pairs, one pair per field.
 * CarGroup compares by ID only.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public class FindCarEventsRequest : AuthorizedRequest
	{
		public DateTime? StartTime { get; set; }
		public DateTime? EndTime { get; set; }

		public IReadOnlyList<ChannelMarker> Channels { get; set; }

		/// <summary>
		/// Optional filters; each field is its own include/exclude pair.
		/// </summary>
		public FindCarEventsFilter Filters { get; set; }

		/// <summary>
		/// Count and OrderByDescending are nullable, so a request can leave them unset.
		/// </summary>
		public int?  Count { get; set; }
		public bool? OrderByDescending { get; set; }

		public FindCarEventsRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class FindWagonEventsRequest	: AuthorizedRequest
	{
		public DateTime? StartTime { get; set; }
		public DateTime? EndTime { get; set; }

		public IReadOnlyList<ChannelMarker> Channels { get; set; }
		
		public bool? OrderByDescending { get; set; }
		public int?  Count { get; set; }

		public NumberRecognitionFilters Filters { get; set; }
		public FindWagonEventsRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	/// <summary>
	/// Base set of number and direction filters; FindCarEventsFilter extends it with car-registry
	/// fields.
	/// </summary>
	public class NumberRecognitionFilters
	{
		public IncludeExcludeRule<string> Numbers { get; set; }
		public IncludeExcludeRule<MovingDirection> Directions { get; set; }
	}

	public class FindCarEventsFilter : NumberRecognitionFilters
	{
		public IncludeExcludeRule<Guid?> Owners { get; set; }
		public IncludeExcludeRule<Guid?> Models { get; set; }
		public IncludeExcludeRule<Guid?> Groups { get; set; }
		public IncludeExcludeRule<NumberRecognitionState> States { get; set; }
		public IncludeExcludeRule<Guid?> Colors { get; set; }
		public IncludeExcludeRule<string> Countries { get; set; }
	}

	/// <summary>
	/// Holds two optional lists; this type does not apply them itself.
	/// </summary>
	public class IncludeExcludeRule<T>
	{
		public IReadOnlyList<T> Include { get; set; }
		public IReadOnlyList<T> Exclude { get; set; }
	}

	public class GetCarEventsRequest : AuthorizedRequest
	{
		public IReadOnlyList<Guid> TraceIds { get; set; }
		/// <summary>
		/// Set when the caller asks for images along with the events.
		/// </summary>
		public bool WithImages { get; set; }

		public GetCarEventsRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class ModifyParkingRequest : AuthorizedRequest
	{	
		public CarTraceModification CarTraceModification { get; }

		public ModifyParkingRequest(AuthorizedUser user, CarTraceModification carTraceModification) : base(user)
		{
			// Throws when no modification is given, so CarTraceModification is never null.
			CarTraceModification = carTraceModification ?? throw new ArgumentNullException("carTraceModification");
		}
	}

	/// <summary>
	/// Direction and State are nullable, so a request can leave them unset; what an unset field
	/// means is decided by whoever handles the request.
	/// </summary>
	public class ModifyCarTraceRequest : AuthorizedRequest
	{
		public Guid TraceId                  { get; set; }
		public string Number                 { get; set; }
		public string Country                { get; set; }
		public MovingDirection?    Direction { get; set; }
		public NumberRecognitionState? State { get; set; }

		public ModifyCarTraceRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class GetWagonEventsRequest : AuthorizedRequest
	{
		public IReadOnlyList<Guid> Events { get; set; }
		public bool WithImages { get; set; }
		
		public GetWagonEventsRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class ModifyWagonEventRequest : AuthorizedRequest
	{
		public Guid Event                    { get; set; }
		public string Number                 { get; set; }
		public MovingDirection? Direction    { get; set; }

		public ModifyWagonEventRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class DeleteRequest : AuthorizedRequest
	{
		public Guid ID { get; set; }

		public DeleteRequest(AuthorizedUser user) : base(user)
		{
		}
	}
	/// <summary>
	/// Equality and hashing use ID only. For example, two groups with the same ID but different
	/// names are equal, and a HashSet keeps only the first one added.
	/// </summary>
	public class CarGroup : IEquatable<CarGroup>
	{
		public Guid ID       { get; set; }
		public string Name   { get; set; }
		public uint   Color  { get; set; }

		/// <summary>
		/// Returns false for null.
		/// </summary>
		public bool Equals(CarGroup other) => other != null && ID == other.ID;
		public override bool Equals(object obj) => Equals(obj as CarGroup);
		public override int GetHashCode() => ID.GetHashCode();
	}
	public class CarGroupRequest : AuthorizedRequest
	{
		public CarGroup Group { get; set; }

		public CarGroupRequest(AuthorizedUser user) : base(user)
		{
		}

		/// <summary>
		/// Target-typed new builds the request with an UnknownUser as the caller.
		/// </summary>
		public static CarGroupRequest Create(Guid id, uint color, string name) =>
			new(new UnknownUser()) { Group = new CarGroup { ID = id, Color = color, Name = name } };
	}

	public class AddCarOwner : AuthorizedRequest
	{
		public string FirstName  { get; set; }
		public string MiddleName { get; set; }
		public string LastName   { get; set; }

		public AddCarOwner(AuthorizedUser user) : base(user)
		{
		}
	}

	/// <summary>
	/// Inherits the three name parts and adds the ID of the owner to change.
	/// </summary>
	public class EditCarOwner : AddCarOwner
	{
		public Guid ID { get; set; }

		public EditCarOwner(AuthorizedUser user) : base(user)
		{
		}
	}

	public class CarOwner
	{
		public Guid   ID         { get; set; }
		public string FirstName  { get; set; }
		public string MiddleName { get; set; }
		public string LastName   { get; set; }
	}

	/// <summary>
	/// Refers to owner, color and model by nullable IDs, while CarProperties holds the resolved
	/// objects.
	/// </summary>
	public class CarInformation
	{
		public Guid? OwnerId { get; set; } 
		public Guid? ColorId { get; set; }
		public Guid? ModelId { get; set; }
		public string Number { get; set; }
		public string Country { get; set; }
	}

	/// <summary>
	/// Adds one car with its groups; CarsInfoAddRequest sends a list of the same pairs in one
	/// request.
	/// </summary>
	public class CarInfoAddRequest : AuthorizedRequest
	{
		public CarInformation              CarInformation { get; set; }
		public List<CarGroup> Groups { get; set; }

		public CarInfoAddRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class CarAddInformation
	{
		public CarInformation CarInformation { get; set; }
		public List<CarGroup> Groups { get; set; }

	}

	public class CarsInfoAddRequest : AuthorizedRequest
	{
		public List<CarAddInformation> FullInformation { get; set; }

		public CarsInfoAddRequest(AuthorizedUser user) : base(user)
		{
		}
	}
	/// <summary>
	/// Reuses the add payload and adds the ID of the car to change.
	/// </summary>
	public class CarInfoEditRequest : CarInfoAddRequest
	{
		public Guid ID { get; set; }

		public CarInfoEditRequest(AuthorizedUser user) : base(user)
		{
		}
	}

	public class FindCarResponse
	{
		public CarProperties CarProperties { get; set; }
	}

	public class CarProperties
	{
		public Guid ID { get; set; }

		public string Number { get; set; }
		public string Country { get; set; }

		public CarBrandModel              Model  { get; set; }
		public CarColor                   Color  { get; set; }
		public CarOwner                   Owner  { get; set; }
		public IReadOnlyList<CarGroup>    Groups { get; set; }
	}

	public class AddCarModel : AuthorizedRequest
	{
		public string Brand { get; set; }
		public string Model { get; set; }

		public AddCarModel(AuthorizedUser user) : base(user)
		{
		}
	}
	public class CarModelRequest : AddCarModel
	{
		public Guid ID { get; set; }

		public CarModelRequest(AuthorizedUser user) : base(user)
		{
		}

		/// <summary>
		/// Like the other Create helpers, it uses an UnknownUser as the caller.
		/// </summary>
		public static CarModelRequest Create(Guid id, string brand, string model) =>
			new(new UnknownUser()) { ID = id, Brand = brand, Model = model };
	}

	public class CarBrandModel
	{
		public Guid ID { get; set; }
		public string Brand { get; set; }
		public string Model { get; set; }
	}

	public class CarColor
	{
		public Guid ID { get; set; }

		public string Name { get; set; }
		public uint   Color { get; set; }
	}

	/// <summary>
	/// Declared above its base class; it inherits Name and Color and adds the ID of the color to
	/// change.
	/// </summary>
	public class EditCarColorRequest : AddCarColorRequest
	{
		public Guid ID { get; set; }

		public EditCarColorRequest(AuthorizedUser user) : base(user)
		{
		}

		public static EditCarColorRequest Create(Guid id, uint color, string name) =>
			new(new UnknownUser()) { ID = id, Color = color, Name = name };
	}

	public class AddCarColorRequest : AuthorizedRequest
	{
		public string Name { get; set; }
		public uint Color { get; set; }

		public AddCarColorRequest(AuthorizedUser user) : base(user)
		{
		}
	}
}
