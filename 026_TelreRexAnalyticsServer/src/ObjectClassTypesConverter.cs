using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;
using ObjectClassType = TelreRex.Analytics.SDK.ObjectClassType;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Преобразует тип объекта с уровня SDK в уровень клиентского программного интерфейса.
/// </summary>
public static class ObjectClassTypesConverter
{
    /// <summary>
    /// Each value is one shared instance returned on every call, so callers must not mutate the
    /// returned object. Stuff maps to StockObjectType and FlyingApparatus to AirplaneObjectType.
    /// </summary>
    private static readonly Dictionary<ObjectClassType, TelreRex.Client.SDK.Events.ObjectClassType> EnumToObjectMap = new Dictionary<ObjectClassType, Client.SDK.Events.ObjectClassType>
    {
        { ObjectClassType.Unclassified, new UnclassifiedObjectType() },
        { ObjectClassType.Human, new HumanObjectType() },
        { ObjectClassType.Vehicle, new VehicleObjectType() },
        { ObjectClassType.Motobike, new MotobikeObjectType() },
        { ObjectClassType.Bicycle, new BicycleObjectType() },
        { ObjectClassType.Bus, new BusObjectType() },
        { ObjectClassType.Train, new TrainObjectType() },
        { ObjectClassType.Pet, new PetObjectType() },
        { ObjectClassType.Bird, new BirdObjectType() },
        { ObjectClassType.Stock, new StockObjectType() },
        { ObjectClassType.Airplane, new AirplaneObjectType() },
        { ObjectClassType.Weapon, new WeaponObjectType() }
    };

    /// <summary>
    /// Преобразует тип объекта.
    /// </summary>
    /// <param name="objectTypeEnum">Тип объекта на представлении аналитического сервера с уровня SDK.</param>
    /// <returns>Объект класса, соответствующего типу объекта на представлении аналитического сервера с уровня SDK.</returns>
    public static TelreRex.Client.SDK.Events.ObjectClassType Convert(ObjectClassType objectTypeEnum)
    {
        // Enum values missing from the map, including undefined numeric values, leave objectType
        // null.
        EnumToObjectMap.TryGetValue(objectTypeEnum, out TelreRex.Client.SDK.Events.ObjectClassType objectType);
        // Unknown classes fall back to a fresh UnclassifiedObjectType, so the result is never
        // null.
        return objectType ?? new UnclassifiedObjectType();
    }

}
