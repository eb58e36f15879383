/*
 * Maps each known SDK event type to a fixed Guid identifier and back, so an event kind can be
 * carried as a Guid and later turned back into its type. The forward table is written by hand. The
 * reverse table is built from it once, when the class is first used, so both hold the same pairs.
 * GetEventTypeID and GetEventType are the two directions of that lookup: Guid.Empty stands for an
 * unknown type and null for an unknown id. The remaining two methods return the SDK's lists of
 * event types for channels and for pins.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.Models;

/// <summary>
/// Holds no state beyond two private read-only tables that nothing here changes after
/// initialization, so concurrent calls only read from them.
/// </summary>
public static class SoundNotificationHelper
{
	/// <summary>
	/// Hand-maintained table from event type to its identifier. Keys must be distinct, because the
	/// collection initializer calls Add and a repeated type throws while the class initializes.
	/// Values must be distinct too, or building the reverse table below fails. Changing an
	/// identifier makes any Guid produced earlier by GetEventTypeID resolve to null in
	/// GetEventType. A new event type needs only one line here; the reverse table picks it up.
	/// </summary>
	static readonly Dictionary<System.Type, System.Guid> Guids = new()
	{
		{typeof(SDK.Events.ChannelSystemEvent), System.Guid.Parse("9F819E88-EB9B-4226-8A73-9AF3A3FD0449")},
		{typeof(SDK.Events.ChannelLostSignal), System.Guid.Parse("755BF060-57B0-4C5A-8592-1B99E5C47989")},
		{typeof(SDK.Events.ChannelRestoreSignal), System.Guid.Parse("9E86B064-5EDB-4004-899C-2DDC1EA0EB18")},
		{typeof(SDK.Events.ChannelAlarm), System.Guid.Parse("24534574-D4DC-4145-B27F-1BC118A72AE3")},
		{typeof(SDK.Events.ShowCameraOrionEvent), System.Guid.Parse("19880368-674D-4117-99E4-1D037C26AB9A")},
		{typeof(SDK.Events.PinConnectedEvent), System.Guid.Parse("641839EF-E6F4-420C-82F6-F541D9DF5009")},
		{typeof(SDK.Events.PinDisconnectedEvent), System.Guid.Parse("9E1F972F-1A5B-4D17-80AF-535BB69CA7D8")},
		{typeof(SDK.ConfidenceEvent), System.Guid.Parse("322FB06F-2BFE-4F47-98BD-2C8FCDEEE9BC")},
		{typeof(SDK.FaceDetectedEvent), System.Guid.Parse("3C25CE50-BC40-4FC6-B87A-DEF2A81472F0")},
		{typeof(SDK.FaceIdentifiedEvent), System.Guid.Parse("564DCAFA-01DA-4A6D-857C-B27A25FE76C8")},
		{typeof(SDK.FaceNotIdentifiedEvent), System.Guid.Parse("DED814B1-CC4F-4AF3-B6E1-18EA4AD33DC0")},
		{typeof(SDK.FakeFaceDetectedEvent), System.Guid.Parse("B4E00813-C570-41FE-927B-39B2CF0360A7")},
		{typeof(SDK.MotionDetectedEvent), System.Guid.Parse("1C5D4A33-42C2-46C8-AD76-323159CDCAF9")},
		{typeof(SDK.UnknownAnalyticsEvent), System.Guid.Parse("016388EB-7106-4DF8-9028-3FF226F0A27A")},
		{typeof(SDK.RealtimeHeatmapEvent), System.Guid.Parse("546981FA-929E-4452-9E99-686F66F2D015")},
		{typeof(SDK.IntrusionEnteredEvent), System.Guid.Parse("C1BDD823-2223-4821-A00B-5195C99794A5")},
		{typeof(SDK.IntrusionExitedEvent), System.Guid.Parse("CB98634F-A0A9-4B8B-AB1B-DC676F46AFE3")},
		{typeof(SDK.ObjectLeftEvent), System.Guid.Parse("13F35BC0-9665-4CC2-A0C9-32D374740849")},
		{typeof(SDK.ObjectRemovedEvent), System.Guid.Parse("CC37F8FD-943D-458D-8FDD-4F2BA0221454")},
		{typeof(SDK.LoudSoundEvent), System.Guid.Parse("0F4EA8A5-0DD4-4373-B8C9-28F1CAC89334")},
		{typeof(SDK.LoiteringEvent), System.Guid.Parse("C855D942-4829-4D39-9BC6-A7212D93D37D")},
		{typeof(SDK.CounterInEvent), System.Guid.Parse("DA363636-E307-4586-B30F-31B8F82FE086")},
		{typeof(SDK.CounterOutEvent), System.Guid.Parse("E5C955B7-14E7-4225-BEA0-1A21E2DCE330")},
		{typeof(SDK.LineCrossedInEvent), System.Guid.Parse("55515657-8ADC-4A68-87BD-0CA7E4436811")},
		{typeof(SDK.LineCrossedOutEvent), System.Guid.Parse("E4AACAB2-E052-4B65-8C04-EDA297A28555")},
		{typeof(SDK.FireDetectedEvent), System.Guid.Parse("56041308-5F4C-4530-8207-6265D9BD9ABC")},
		{typeof(SDK.SmokeDetectedEvent), System.Guid.Parse("D370FF31-F52F-4583-A614-1F8446942853")},
		{typeof(SDK.DefocusedEvent), System.Guid.Parse("826D5604-B69B-495F-AC18-EAE9804899E7")},
		{typeof(SDK.FlashedEvent), System.Guid.Parse("66BDA9ED-66DE-45B0-B566-846CA1B4F1AF")},
		{typeof(SDK.DarkenedEvent), System.Guid.Parse("2B9BE557-907B-4B8C-A49C-0668BBB68622")},
		{typeof(SDK.WagonNumberRecognizedEvent), System.Guid.Parse("302F0749-17E1-4D80-90DE-956B29A3A51B")},
		{typeof(SDK.WagonNumberUnrecognizedEvent), System.Guid.Parse("C75C5246-6F9D-47D7-AEB7-20EFFB6EDD72")},
		{typeof(SDK.CarNumberRecognizedEvent), System.Guid.Parse("134678FC-916D-468D-A62C-4E8A93F930D9")},
		{typeof(SDK.CarNumberUnrecognizedEvent), System.Guid.Parse("6EC8BD9A-90B4-474C-9879-7CF899409E91")},
		{typeof(SDK.CarDetectedEvent), System.Guid.Parse("61D63575-37A3-4E73-80E4-DE89C954D262")},
		{typeof(SDK.NoFaceMaskEvent), System.Guid.Parse("522EA239-46C9-4201-92C2-A0F68613A144")},
		{typeof(SDK.NoHardhatEvent), System.Guid.Parse("16FFB9E9-281D-43D3-B25D-66A3612E3302")},
		{typeof(SDK.NoTopCoverallsEvent), System.Guid.Parse("A329503E-13AC-4EC4-BE57-07704F26E66A")},
		{typeof(SDK.NoBottomCoverallsEvent), System.Guid.Parse("E5FF85BE-8230-458A-A41F-1ACF594558EC")},
		{typeof(SDK.LightsOffEvent), System.Guid.Parse("7A5ECA67-EDF6-40A7-819B-573D6155997E")},
		{typeof(SDK.LightsOnEvent), System.Guid.Parse("D29C2E4E-B62B-496A-B279-C84F3173EDF4")},
		{typeof(SDK.LossOfVideoEvent), System.Guid.Parse("E80DF962-AD4B-4EC5-B019-98920CC14FA1")},
		{typeof(SDK.SceneChangedEvent), System.Guid.Parse("E94B6481-5B23-4CB8-A422-F6DFBEEAF0F0")},
		{typeof(SDK.LowSpeedDetectedEvent), System.Guid.Parse("DACC898B-4388-4DB7-8CA4-87F9B0925D00")},
		{typeof(SDK.HighSpeedDetectedEvent), System.Guid.Parse("0DB914B0-85D8-4132-A460-517DC024ED8B")},
		{typeof(SDK.WrongDirectionDetectedEvent), System.Guid.Parse("9C7AAEA0-F348-4BA7-967F-E342710F0246")},
		{typeof(SDK.FaceHiddenDetectedEvent), System.Guid.Parse("92DBFDFB-F903-444C-A286-8FE1A7AE3F8A")},
		{typeof(SDK.HumanAppearedEvent), System.Guid.Parse("BE536991-EDAC-44FC-96CA-02B780C24693")},
		{typeof(SDK.VehicleAppearedEvent), System.Guid.Parse("447A3E6F-383F-43C3-BCD4-279BC5CA43D6")},
		{typeof(SDK.MotobikeAppearedEvent), System.Guid.Parse("D92E5990-E1AA-4E96-9259-8DE6E558DB4A")},
		{typeof(SDK.BicycleAppearedEvent), System.Guid.Parse("5593F8A8-8D24-4C35-A921-5C7DB71FB75F")},
		{typeof(SDK.BusAppearedEvent), System.Guid.Parse("C7C0AC5B-FC00-42AA-8627-E44E6C29A6AB")},
		{typeof(SDK.TrainAppearedEvent), System.Guid.Parse("514266DC-720A-4E41-900F-67295CF85E74")},
		{typeof(SDK.PetAppearedEvent), System.Guid.Parse("BC537E5F-44B6-4973-8B27-A2B46B651123")},
		{typeof(SDK.BirdAppearedEvent), System.Guid.Parse("CC1E2C83-71D7-4915-ABC2-BDB76BB3ECEC")},
		{typeof(SDK.StockAppearedEvent), System.Guid.Parse("B57D71F2-C858-400A-A6DF-F509260E74C5")},
		{typeof(SDK.AirplaneAppearedEvent), System.Guid.Parse("4E5E7B82-DF2A-4709-9EFB-A5696C003453")},
		{typeof(SDK.WeaponAppearedEvent), System.Guid.Parse("2C810703-53D9-400B-8B8D-2F00E3684D00")},
		{typeof(SDK.InactiveAreaEvent), System.Guid.Parse("B74C1E3D-D288-43AD-86FB-2290FB720C4A")},
		{typeof(SDK.ActiveAreaEvent), System.Guid.Parse("500F628C-60BB-420C-B679-1143DEE9BC87")},
		{typeof(SDK.NumberDetectedEvent), System.Guid.Parse("B8B361D4-E149-4F7A-8596-6D08CAA0966D")},
		{typeof(SDK.CarNumberEvent), System.Guid.Parse("B8B361D4-E149-4F7A-8596-6D07CAA0966D")},
		{typeof(SDK.TextIntegrationEvent), System.Guid.Parse("F1C591CA-ABC9-4B08-9D32-B139158C5C75")},
		{typeof(SDK.HumanInDangerEvent), System.Guid.Parse("0E3E3FD7-865F-4AE4-8AA3-3A4394E193CC")},
		{typeof(SDK.MinObjectViolatedEvent), System.Guid.Parse("D93E42D1-7F0C-4EB2-AA45-647512786C99")},
		{typeof(SDK.MaxObjectViolatedEvent), System.Guid.Parse("5BBE9FAC-8543-4662-9074-07513B5B36CA")},
		{typeof(SDK.TemperatureDetectedEvent), System.Guid.Parse("008D5D9B-82B5-40FE-84FE-CDD63303DB5D")},
		{typeof(SDK.FeverDetectedEvent), System.Guid.Parse("9094B84E-A83C-492C-B5CB-78321310AD5D")},
		{typeof(SDK.DeviceActivatedEvent), System.Guid.Parse("99EE4E76-6F78-4EEB-802E-AD830CD87A3E")},
		{typeof(SDK.DeviceInactivatedEvent), System.Guid.Parse("C3ED8E70-EA2E-4B29-9CAA-E65009A0F137")},
		{typeof(SDK.ObstacleAppearedEvent), System.Guid.Parse("78DC08BB-1025-447E-8200-0A4AAAFE7A69")},
		{typeof(SDK.ObstacleDisappearedEvent), System.Guid.Parse("862E7349-525D-4C22-A4A8-36E31F915DE9")},
		{typeof(SDK.ObjectAppearedEvent), System.Guid.Parse("45921A63-DDD0-45C8-A8EC-E2EBDCAB9680")},
		{typeof(SDK.CodeRecognizedEvent), System.Guid.Parse("76F8207D-47DB-4B6A-AA41-4BC083E124DA")},
		{typeof(SDK.CodeUnrecognizedEvent), System.Guid.Parse("EAD391C4-B88C-4630-8377-E8797908313B")},
		{typeof(SDK.CodeNotFoundEvent), System.Guid.Parse("628B332C-3A9B-46FB-83E8-F76B7B080006")},
		{typeof(SDK.SmokingDetectedEvent), System.Guid.Parse("973E664C-9C95-482E-B9A6-BC030C0B08A6")},
		//alarm events -->
		{typeof(SDK.CodeAlarmEvent), System.Guid.Parse("9A863726-1416-4A22-B4FD-89F1DFA996C1")},
		{typeof(SDK.CarAlarmEvent), System.Guid.Parse("AA2467DE-F3F7-4179-92E5-1B038445FABD")},
		//alarm events <--
		//generic sounds -->
		{typeof(SDK.MaxVolumeViolatedEvent), System.Guid.Parse("7837A74E-CE6E-4CC5-9516-D54790454845")},
		{typeof(SDK.MinVolumeViolatedEvent), System.Guid.Parse("0554E7FE-475C-4641-9C18-EC289BD90F35")},
		{typeof(SDK.MaxAreaViolatedEvent), System.Guid.Parse("AB1E094A-4F8B-45A8-81CF-9467DA4C73DA")},
		{typeof(SDK.MinAreaViolatedEvent), System.Guid.Parse("9C1AB207-46A8-4D68-8B5B-A4FE37606DE7")},
		{typeof(SDK.MaxHeightViolatedEvent), System.Guid.Parse("D1799590-0E4D-4228-9757-500FA6164B6D")},
		{typeof(SDK.MinHeightViolatedEvent), System.Guid.Parse("B0801B39-9FBB-4349-BBB2-CF454897DE26")},
		{typeof(SDK.FemtoStatusEvent), System.Guid.Parse("DCF774B3-8A84-4749-BBF6-EF5916D5A1B5")},
		{typeof(SDK.MinClassViolatedEvent), System.Guid.Parse("A71C7136-821F-4D03-95BD-5F438EAC9687")},
		{typeof(SDK.MaxClassViolatedEvent), System.Guid.Parse("CA730C10-3EE2-4E07-A035-E4EDA32EDDFD")},
		{typeof(SDK.PassageExceededEvent), System.Guid.Parse("49F400FB-CEAD-442C-9AA5-C0B860580D2B")},
		{typeof(SDK.GestureReactionEvent), System.Guid.Parse("845DC7BF-9DA5-4D3E-9308-75CCD25B507A")},
		{typeof(SDK.PoseDetectedEvent), System.Guid.Parse("E6D9D6F8-0C10-492B-AA8C-26C7F9A9DE2E")},
		//generic sounds <--
		{typeof(SDK.NoGlassesDetectedEvent), System.Guid.Parse("A60463A3-E4C8-4639-AEF2-B20346E36F13")},
		{typeof(SDK.NoRespiratorDetectedEvent), System.Guid.Parse("F98CD9C2-B655-43A4-B589-2264D7C7C45E")},
		{typeof(SDK.NoGlovesDetectedEvent), System.Guid.Parse("323C1985-7BBA-4C3D-B070-2B5A5CC32F6A")},
		{typeof(SDK.NoBootsDetectedEvent), System.Guid.Parse("F5CC05CC-4BEE-4DBB-BC06-455387E28EB7")},
		{typeof(SDK.NoGasMaskDetectedEvent), System.Guid.Parse("45CDBB31-1326-4163-A8CE-B16692496519")},
		{typeof(SDK.NoBabushkaDetectedEvent), System.Guid.Parse("3A4F060B-13A6-493B-9D61-F667DA9AD8E0")},
		{typeof(SDK.NoHeadphonesDetectedEvent), System.Guid.Parse("B096E982-A6AC-4811-B76C-54A3F6176E1D")},
		{typeof(SDK.NoHelmetDetectedEvent), System.Guid.Parse("0DBF7BBA-8851-4B6E-A062-00ABCFA77FBF")},
		{typeof(SDK.NoSafetyRopeDetectedEvent), System.Guid.Parse("62B6AF8F-AF17-4D67-AB9F-90D1C8708DBB")},
		{typeof(SDK.PhoneFoundEvent), System.Guid.Parse("40ED9C5F-6381-463E-8991-65E19726461B")},
		{typeof(SDK.KnifeFoundEvent), System.Guid.Parse("6A2199A0-6C8A-4186-ADF7-D2E917AE5BF0")},
		{typeof(SDK.GunFoundEvent), System.Guid.Parse("51F04A55-5E42-4901-B440-9F4230C598C7")},
		{typeof(SDK.StickFoundEvent), System.Guid.Parse("4EC7320D-0671-4AAE-841C-F25540A0C542")},
		{typeof(SDK.ShockerFoundEvent), System.Guid.Parse("945F13B4-E1C3-4539-A6A2-938685639353")},
		{typeof(SDK.SprayFoundEvent), System.Guid.Parse("6AEC931D-7081-42D0-A525-73901DC4E454")},
		{typeof(SDK.BackpackFoundEvent), System.Guid.Parse("F3E29138-91ED-4830-99FB-9CCA0F35BD7D")},
		{typeof(SDK.ArmUnsafeEvent), System.Guid.Parse("31FE5B45-7A7B-46B1-9971-103589329D78")},
		{typeof(SDK.LegUnsafeEvent), System.Guid.Parse("901D9AF2-0AD2-4F7D-828E-AA8629F474BE")},
		{typeof(SDK.HeadUnsafeEvent), System.Guid.Parse("9862CC49-C5ED-429D-8C90-7C5FDAFCAE15")},
		{typeof(SDK.BodyUnsafeEvent), System.Guid.Parse("062722DB-0FD5-40FC-8DF5-6D2B653D5E9F")},
	};

	/// <summary>
	/// Reverse lookup, made by swapping each pair of Guids. It must stay declared after Guids,
	/// because static field initializers run in text order; moved above, it would call ToDictionary
	/// on a null dictionary. ToDictionary throws ArgumentException on a repeated Guid, which would
	/// surface as a TypeInitializationException on the first use of the class. Keeping two
	/// dictionaries makes both directions a single hash lookup, with no scan over the values.
	/// </summary>
	static readonly Dictionary<System.Guid, System.Type> GuidsInv =
		Guids.ToDictionary(x => x.Value, x => x.Key);

	/// <summary>
	/// Extension method that turns an identifier back into its event type, or returns null when the
	/// id is empty or not in the table. For example, the Guid that GetEventTypeID returns for
	/// typeof(SDK.MotionDetectedEvent) maps back to that same type here.
	/// </summary>
	public static System.Type? GetEventType(this System.Guid typeID)
	{
		// Guid.Empty is what GetEventTypeID returns for an unmapped type, so it gets null before
		// any lookup, whatever the table holds.
		if (typeID == System.Guid.Empty)
			return null;
		// TryGetValue stops an unknown id from throwing KeyNotFoundException; a miss falls through
		// to null.
		if (GuidsInv.TryGetValue(typeID, out var type))
		{
			return type;
		}
		else
			return null;
	}

	/// <summary>
	/// Joins five SDK type lists in this order: ChannelEventTypes, AllAnalyticsEventTypes,
	/// OrionEventTypes, AlarmEvents, then RepeatedPassageRelatedEvents. Concat does not remove
	/// duplicates, so a type present in two lists appears twice. ToArray builds a new array on each
	/// call, so the result is a snapshot taken at call time and the caller owns it.
	/// </summary>
	public static IReadOnlyList<System.Type> GetAllEventTypesForChannel()
	{
		return SDK.KnownEventTypes.ChannelEventTypes
			.Concat(SDK.KnownEventTypes.AllAnalyticsEventTypes)
			.Concat(SDK.KnownEventTypes.OrionEventTypes)
			.Concat(SDK.KnownEventTypes.AlarmEvents)
			.Concat(SDK.KnownEventTypes.RepeatedPassageRelatedEvents)
			.ToArray();
	}

	/// <summary>
	/// Unlike the channel variant, this hands back the SDK's PinEventTypes list as it is, with no
	/// copy made here.
	/// </summary>
	public static IReadOnlyList<System.Type> GetAllEventTypesForPin()
	{
		return SDK.KnownEventTypes.PinEventTypes;
	}

	/// <summary>
	/// Looks up the exact type only, since Dictionary compares Type keys by equality and not by
	/// inheritance: a subclass of a listed event type is not found and gets Guid.Empty.
	/// </summary>
	public static System.Guid GetEventTypeID(System.Type eventType)
	{
		// A null eventType makes TryGetValue throw ArgumentNullException instead of returning
		// Guid.Empty.
		if (Guids.TryGetValue(eventType, out var typeID))
		{
			return typeID;
		}
		else
		{
			// Guid.Empty marks an unmapped type. Passing it on to GetEventType gives null, so an
			// unknown type round-trips to null.
			return System.Guid.Empty;
		}
	}
}
