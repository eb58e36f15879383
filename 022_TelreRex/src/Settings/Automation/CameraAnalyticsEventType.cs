/*
 * Analytics event codes with explicit values and gaps, such as 5, 26, 29, 30 and 53. Unknown is 0
 * and the default. Casting a number that falls in a gap gives an unnamed enum value and does not
 * fail.
 */
#pragma warning disable CA1069 // Enums values should not be duplicated
#pragma warning disable CA1028 // Enum Storage should be Int32

namespace TelreRex.Settings.Automation;

public enum CameraAnalyticsEventType
{
	Unknown = 0,
	CrossLine = 1,
	EnterArea = 2,
	ExitArea = 3,
	Intrusion = 4,
	/// <summary>
	/// Code 6 stands for left or taken objects together; codes 7 and 8 name each case alone.
	/// </summary>
	ObjectLeftOrTake = 6,
	ObjectLeft = 7,
	ObjectTakenaway = 8,
	Face = 9,
	EnterOrExit = 10,
	AudioException = 11,
	SceneChange = 12,
	Defocus = 13,
	Loiter = 14,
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
	HumanDetected = 27,
	HumanWithoutMask = 28,
	ObstacleDetected = 31,
	ObstacleDisappeared = 32,
	EquipmentShutdown = 33,
	EquipmentLaunch = 34,
	DorderixFever = 35,
	HumanInDangerZone = 36,
	Overexposure = 39,
	Underexposure = 40,
	SmokerDetected = 41,
	CarDetected = 43,
	MotorcycleDetected = 44,
	BicycleDetected = 45,
	BusDetected = 46,
	TrainDetected = 47,
	AnimalDetected = 48,
	BirdDetected = 49,
	LiveStockDetected = 50,
	PlaneDetected = 51,
	HumanWithoutHelmet = 52,
	WeaponDetected = 54,
}
