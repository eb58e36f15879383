namespace TelreRex.Client.SDK.Events;

/// <summary>
/// The class of a detected object; filters and names go by the runtime type.
/// </summary>
public abstract class ObjectClassType
{
}

public class UnclassifiedObjectType : ObjectClassType;

public class HumanObjectType : ObjectClassType;

public class VehicleObjectType : ObjectClassType;

public class MotobikeObjectType : ObjectClassType;

public class BicycleObjectType : ObjectClassType;

public class BusObjectType : ObjectClassType;

public class TrainObjectType : ObjectClassType;

public class PetObjectType : ObjectClassType;

public class BirdObjectType : ObjectClassType;

public class StockObjectType : ObjectClassType;

public class AirplaneObjectType : ObjectClassType;

public class WeaponObjectType : ObjectClassType;
