/*
 * Ties ObjectClassType.Weapon to WeaponObjectType through the ObjectConverter base; Convert builds
 * a new WeaponObjectType without reading either argument.
 */
using System;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;
using ObjectClassType = TelreRex.Analytics.SDK.ObjectClassType;

namespace TelreRex.AnalyticsServer;
internal class WeaponObjectConverter : ObjectConverter<WeaponObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Weapon;
    public override WeaponObjectType Convert(ObjectClassType source, WeaponObjectType ev)
    {
        return new WeaponObjectType();
    }
}
