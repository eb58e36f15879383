/*
 * Numbers the kinds of analytics event as int codes, from Unknown at 0 up to LightsOff at 100, so
 * that a raw code read elsewhere can be cast straight to a named kind. The members are plain
 * constants with no behaviour; callers compare or switch on them.
 */
namespace TelreRex {
	public enum AnalyticsEventType {
		/// <summary>
		/// Unknown is 0, so it is also default(AnalyticsEventType), the value any unassigned field
		/// of this type holds.
		/// </summary>
		Unknown = 0,
		CrossLine = 1,
		EnterArea = 2,
		ExitArea = 3,
		Intrusion = 4,

		/// <summary>
		/// No member has the value 5, so a raw code of 5 cast to this type stays an unnamed value:
		/// Enum.IsDefined returns false for it and ToString gives "5".
		/// </summary>
		ObjectLeftOrRemoved = 6,
		ObjectLeft = 7,
		ObjectRemoved = 8,
		FaceDetected = 9,

		EnterOrExit = 10,
		AudioException = 11,
		SceneChange = 12,
		Defocus = 13,

		Loitering = 14,

		CrossLineAB = 15,

		CrossLineBA = 16,

		PeopleCounter = 17,

		FireDetected = 18,
		SmokeDetected = 19,

		LowSpeed = 20,
		HighSpeed = 21,
		WrongDirection = 22,

		VisitorEntered = 23,

		VisitorExited = 24,

		FaceHidden = 25,

		InactiveArea = 26,

		HumanDetected = 27,

		NoFaceMaskDetected = 28,

		MinObjectViolated = 29,

		MaxObjectViolated = 30,

		ObstacleAppeared = 31,

		ObstacleDisappeared = 32,

		DeviceInactivated = 33,

		DeviceActivated = 34,

		DorderixFever = 35,

		HumanInDangerDetected = 36,

		HankvisionFace = 37,

		FakeFaceDetected = 38,

		Flashed = 39,
		Darkened = 40,

		SmokingDetected = 41,

		Belvetor = 42,
		VehicleDetected = 43,
		MotobikeDetected = 44,
		BicycleDetected = 45,
		BusDetected = 46,
		TrainDetected = 47,
		PetDetected = 48,
		BirdDetected = 49,
		StockDetected = 50,
		AirplaneDetected = 51,
		NoHardhatDetected = 52,
		MotionDetected = 53,
		WeaponDetected = 54,
		NoTopCoverallsDetected = 55,
		NoBottomCoverallsDetected = 56,
		ActiveArea = 57,
		MaxVolumeViolated = 58,
		MinVolumeViolated = 59,
		MaxAreaViolated = 60,
		MinAreaViolated = 61,
		MaxHeightViolated = 62,
		MinHeightViolated = 63,
		GestureReaction = 64,
		FemtoStatus = 65,
		SunellTemperature = 66,
		MinClassViolated = 67,
		MaxClassViolated = 68,
		PoseDetected = 69,
		DepthMapOneFrame = 70,
		DepthMapAccumulatedFrames = 71,
		NoGlassesDetected = 72,
		NoRespiratorDetected = 73,
		NoGlovesDetected = 74,
		NoBootsDetected = 75,
		NoGasMaskDetected = 76,
		PhoneFoundEvent = 77,
		KnifeFoundEvent = 78,
		GunFoundEvent = 79,
		StickFoundEvent = 80,
		ShockerFoundEvent = 81,
		SprayFoundEvent = 82,
		BackpackFoundEvent = 83,
		NoBabushkaDetected = 84,
		NoHeadphonesDetected = 85,
		NoHelmetDetected = 86,
		NoSafetyRopeDetected = 87,
		ArmUnsafeEvent = 88,
		LegUnsafeEvent = 89,
		HeadUnsafeEvent = 90,
		BodyUnsafeEvent = 91,
		NoCapDetected = 92,
		SabotageDetectedEvent = 93,
		ExactClassViolated = 94,

		/// <summary>
		/// Likewise no member has the value 95; ExactClassViolated at 94 is followed directly by
		/// 96.
		/// </summary>
		ShiftDetectedEvent = 96,

		RcMotionDetected = 97,

		// Codes that the analytics server's recorder events (014) map and that had no member here.
		MotionAppeared = 98,
		LicensePlateRecognized = 99,
		LightsOff = 100
	}
}
