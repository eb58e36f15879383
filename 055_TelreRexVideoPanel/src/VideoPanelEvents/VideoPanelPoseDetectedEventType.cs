/*
 * Matches pose detection events whose pose class equals a chosen one, and saves that choice as a
 * name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelPoseDetectedEventType : VideoPanelAnalyticsEventType<PoseDetectedEvent>
{
	/// <summary>
	/// Only this name is written out. Pose is ignored, and the two hooks below convert between the
	/// name and the pose object.
	/// </summary>
	[DataMember(Name = "Pose")]
	private string _poseName;

	private PoseDetectedClassType _pose;

	[IgnoreDataMember]
	public PoseDetectedClassType Pose
	{
		get
		{
			return _pose;
		}
		set
		{
			SetProperty(ref _pose, value, "Pose");
		}
	}

	/// <summary>
	/// The standing pose must be in KnownPosesTypes.PosesEventsClasses, or First throws here.
	/// </summary>
	public VideoPanelPoseDetectedEventType()
	{
		Pose = KnownPosesTypes.PosesEventsClasses.First((PoseDetectedClassType x) => x.GetType() == typeof(PoseStandingDetectedClassType));
	}

	/// <summary>
	/// An undefined chosen pose never matches. Otherwise the chosen pose and the event's pose must
	/// be of the same runtime type.
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		PoseDetectedEvent poseDetectedEvent = markerEvent as PoseDetectedEvent;
		if (poseDetectedEvent == null)
		{
			return false;
		}
		if (Pose is PoseUndefinedDetectedClassType)
		{
			return false;
		}
		return Pose.GetType() == poseDetectedEvent.Pose.GetType();
	}

	/// <summary>
	/// Runs before each write, so _poseName always reflects the current Pose.
	/// </summary>
	[OnSerializing]
	private void OnSerializing(StreamingContext context)
	{
		_poseName = PoseTypesConverter.ToObjectName(Pose.GetType());
	}

	/// <summary>
	/// DataContractSerializer skips constructors, so Pose is rebuilt only here. An unknown name
	/// makes First throw.
	/// </summary>
	[OnDeserialized]
	private void OnDeserialized(StreamingContext context)
	{
		Type type = PoseTypesConverter.ToObjectType(_poseName);
		Pose = KnownPosesTypes.PosesEventsClasses.First((PoseDetectedClassType x) => x.GetType() == type);
	}
}
