/*
 * Maps detected-object class instances to localized object-type names by exact runtime type, using
 * the class's own type name as the fallback for anything not listed.
 */
using System;
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

public static class ObjectTypeDefaultNames
{
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    /// <summary>
    /// Named by runtime type, so an instance typed as ObjectClassType but created as
    /// HumanObjectType gets the HumanObjectType text. A null instance throws on GetType.
    /// </summary>
    public static string GetName(ObjectClassType eventInstance) => GetName(eventInstance.GetType());

    /// <summary>
    /// UnclassifiedObjectType maps to string.Empty, so unclassified objects get an empty name
    /// instead of the fallback "UnclassifiedObjectType".
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
        new Dictionary<Type, string>
        {
            [typeof(AirplaneObjectType)] = Language.EventImageTooltip_AirplaneObjectType,
            [typeof(BicycleObjectType)] = Language.EventImageTooltip_BicycleObjectType,
            [typeof(VehicleObjectType)] = Language.EventImageTooltip_VehicleObjectType,
            [typeof(BirdObjectType)] = Language.EventImageTooltip_BirdObjectType,
            [typeof(BusObjectType)] = Language.EventImageTooltip_BusObjectType,
            [typeof(HumanObjectType)] = Language.EventImageTooltip_HumanObjectType,
            [typeof(MotobikeObjectType)] = Language.EventImageTooltip_MotobikeObjectType,
            [typeof(PetObjectType)] = Language.EventImageTooltip_PetObjectType,
            [typeof(StockObjectType)] = Language.EventImageTooltip_StockObjectType,
            [typeof(TrainObjectType)] = Language.EventImageTooltip_TrainObjectType,
            [typeof(WeaponObjectType)] = Language.EventImageTooltip_WeaponObjectType,
            [typeof(UnclassifiedObjectType)] = string.Empty,
        };
}
