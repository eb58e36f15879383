namespace TelreRex.Client.SDK;

// The car registry of an analytics server, as ICarRecognition returns and takes it.

public class CarNumber(string number, string country)
{
    public string Number { get; } = number;

    /// <summary>
    /// The country's two-letter code.
    /// </summary>
    public string Country { get; } = country;
}

public class CarOwner(string id, string firstName, string middleName, string lastName)
{
    public string ID { get; } = id;

    public string FirstName { get; } = firstName;

    public string MiddleName { get; } = middleName;

    public string LastName { get; } = lastName;

    /// <summary>
    /// Last, first and middle name, those that are set.
    /// </summary>
    public string Readable => string.Join(" ", new[] { LastName, FirstName, MiddleName }.Where(x => !string.IsNullOrEmpty(x)));

    public override string ToString() => Readable;
}

public class CarModel(string id, string brand, string model)
{
    public string ID { get; } = id;

    public string Brand { get; } = brand;

    public string Model { get; } = model;

    public string Readable => string.Join(" ", new[] { Brand, Model }.Where(x => !string.IsNullOrEmpty(x)));

    public override string ToString() => $"{Brand} {Model}";
}

/// <summary>
/// A colour of the registry: its name and its value as the server keeps it.
/// </summary>
public class CarColor(string id, string name, uint color) : CarColorBase
{
    public string ID { get; } = id;

    public string Name { get; } = name;

    /// <summary>
    /// ARGB.
    /// </summary>
    public uint Color { get; } = color;
}

public class CarGroup : CarGroupBase
{
    public string ID { get; set; }

    public string Name { get; set; }

    public uint Color { get; set; }
}

/// <summary>
/// A car of the registry; model, owner and colour are null when unknown.
/// </summary>
public class CarProperties(string id, CarNumber carNumber, CarModel model, CarOwner owner, CarColor color, string information, IReadOnlyList<CarGroup> groups)
{
    public string ID { get; } = id;

    public CarNumber CarNumber { get; } = carNumber;

    public CarModel Model { get; } = model;

    public CarOwner Owner { get; } = owner;

    public CarColor Color { get; } = color;

    public string Information { get; } = information;

    public IReadOnlyList<CarGroup> Groups { get; } = groups ?? [];
}

public class AddCarProperties(CarNumber carNumber, string ownerId, string modelId, string colorId, string information, IReadOnlyList<string> groupIds)
{
    public CarNumber CarNumber { get; } = carNumber;

    public string OwnerId { get; } = ownerId;

    public string ModelId { get; } = modelId;

    public string ColorId { get; } = colorId;

    public string Information { get; } = information;

    public IReadOnlyList<string> GroupIds { get; } = groupIds ?? [];
}

public class AddCarOwner(string firstName, string middleName, string lastName)
{
    public string FirstName { get; } = firstName;

    public string MiddleName { get; } = middleName;

    public string LastName { get; } = lastName;
}

public class AddCarModel(string brand, string model)
{
    public string Brand { get; } = brand;

    public string Model { get; } = model;
}

public class AddCarColor(string name, uint color)
{
    public string Name { get; } = name;

    public uint Color { get; } = color;
}

public class FindCarRequest(CarNumber carNumber)
{
    public CarNumber CarNumber { get; } = carNumber;
}
