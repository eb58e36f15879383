/*
 * Ties ObjectClassType.Airplane to AirplaneObjectType through the ObjectConverter base; Convert
 * builds a new AirplaneObjectType without reading either argument.
 */
using System;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;
using ObjectClassType = TelreRex.Analytics.SDK.ObjectClassType;

namespace TelreRex.AnalyticsServer;
internal class AirplaneObjectConverter : ObjectConverter<AirplaneObjectType>
{
    public override ObjectClassType ObjectType { get; } = ObjectClassType.Airplane;

    public override AirplaneObjectType Convert(ObjectClassType source, AirplaneObjectType ev)
    {
        return new AirplaneObjectType();
    }
}
