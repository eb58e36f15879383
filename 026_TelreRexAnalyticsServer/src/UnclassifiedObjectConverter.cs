/*
 * Maps SDK object class values to client object class instances, with one small converter per
 * class. The generic base pairs an SDK value, exposed as ObjectType, with a typed Convert. Its
 * explicit IObjectConverter implementation forwards untyped calls to that typed method. Each
 * concrete converter here ignores both arguments and returns a new instance on every call, unlike
 * ObjectClassTypesConverter, which hands out shared instances from its table.
 */
using System;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;
using ObjectClassType = TelreRex.Analytics.SDK.ObjectClassType;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// The constraint lets each subclass return its concrete client class while the interface sees only
/// the common base type.
/// </summary>
internal abstract class ObjectConverter<TTargetEvent> : IObjectConverter
    where TTargetEvent : TelreRex.Client.SDK.Events.ObjectClassType
{
    public abstract ObjectClassType ObjectType { get; }

    public abstract TTargetEvent Convert(ObjectClassType source, TTargetEvent ev);

    /// <summary>
    /// This untyped entry point ignores its target argument and passes null for the typed event, so
    /// overrides must not rely on ev. The null-forgiving operator only silences the nullable
    /// warning.
    /// </summary>
    TelreRex.Client.SDK.Events.ObjectClassType IObjectConverter.Convert(ObjectClassType source, ObjectClassType target) =>
        Convert(source, null!);
}

internal class UnclassifiedObjectConverter : ObjectConverter<UnclassifiedObjectType>
{
    /// <summary>
    /// Each subclass fixes ObjectType to the single SDK value whose client type it returns.
    /// </summary>
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Unclassified;

    /// <summary>
    /// Returns a fresh object, so no two conversions share an instance.
    /// </summary>
    public override UnclassifiedObjectType Convert(ObjectClassType source, UnclassifiedObjectType ev)
    {
        return new UnclassifiedObjectType();
    }
}

internal class HumanObjectConverter : ObjectConverter<HumanObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Human;

    public override HumanObjectType Convert(ObjectClassType source, HumanObjectType ev)
    {
        return new HumanObjectType();
    }
}

internal class VehicleObjectConverter : ObjectConverter<VehicleObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Vehicle;

    public override VehicleObjectType Convert(ObjectClassType source, VehicleObjectType ev)
    {
        return new VehicleObjectType();
    }
}

internal class MotobikeObjectConverter : ObjectConverter<MotobikeObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Motobike;

    public override MotobikeObjectType Convert(ObjectClassType source, MotobikeObjectType ev)
    {
        return new MotobikeObjectType();
    }
}

internal class BicycleObjectConverter : ObjectConverter<BicycleObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Bicycle;

    public override BicycleObjectType Convert(ObjectClassType source, BicycleObjectType ev)
    {
        return new BicycleObjectType();
    }
}

internal class BusObjectConverter : ObjectConverter<BusObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Bus;

    public override BusObjectType Convert(ObjectClassType source, BusObjectType ev)
    {
        return new BusObjectType();
    }
}

internal class TrainObjectConverter : ObjectConverter<TrainObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Train;

    public override TrainObjectType Convert(ObjectClassType source, TrainObjectType ev)
    {
        return new TrainObjectType();
    }
}

internal class PetObjectConverter : ObjectConverter<PetObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Pet;

    public override PetObjectType Convert(ObjectClassType source, PetObjectType ev)
    {
        return new PetObjectType();
    }
}

internal class BirdObjectConverter : ObjectConverter<BirdObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Bird;

    public override BirdObjectType Convert(ObjectClassType source, BirdObjectType ev)
    {
        return new BirdObjectType();
    }
}

internal class StockObjectConverter : ObjectConverter<StockObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Stock;

    /// <summary>
    /// Stock follows the same pattern: both the source value and ev go unused.
    /// </summary>
    public override StockObjectType Convert(ObjectClassType source, StockObjectType ev)
    {
        return new StockObjectType();
    }
}
