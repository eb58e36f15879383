namespace TelreRex.Client.SDK.Events;

/// <summary>
/// The reaction a gesture asks for; the reaction is the runtime type.
/// </summary>
public abstract class GestureReactionClassType;

public class NoReactionType : GestureReactionClassType;

public class NoteReactionType : GestureReactionClassType;

public class AlarmReactionType : GestureReactionClassType;

public class HelpReactionType : GestureReactionClassType;

public class MedicalReactionType : GestureReactionClassType;

public class SOSReactionType : GestureReactionClassType;

public class DangerReactionType : GestureReactionClassType;

public class TroubleReactionType : GestureReactionClassType;

public class FireReactionType : GestureReactionClassType;

/// <summary>
/// The pose a person was seen in; the pose is the runtime type.
/// </summary>
public abstract class PoseDetectedClassType;

public class PoseUndefinedDetectedClassType : PoseDetectedClassType;

public class PoseStandingDetectedClassType : PoseDetectedClassType;

public class PoseSquattingDetectedClassType : PoseDetectedClassType;

public class PoseLyingDetectedClassType : PoseDetectedClassType;
