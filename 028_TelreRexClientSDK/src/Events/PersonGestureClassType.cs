namespace TelreRex.Client.SDK.Events;

/// <summary>
/// A gesture of a person that a gesture condition reacts to; the gesture is the runtime type.
/// </summary>
public abstract class PersonGestureClassType;

public class UndefinedClassType : PersonGestureClassType;

public class HandsUpClassType : PersonGestureClassType;

public class LeftHandUpClassType : PersonGestureClassType;

public class RightHandUpClassType : PersonGestureClassType;

public class HandsSideClassType : PersonGestureClassType;

public class LeftHandSideClassType : PersonGestureClassType;

public class RightHandSideClassType : PersonGestureClassType;

public class HandsBentClassType : PersonGestureClassType;

public class LeftHandBentClassType : PersonGestureClassType;

public class RightHandBentClassType : PersonGestureClassType;

public class LeftAngleClassType : PersonGestureClassType;

public class RightAngleClassType : PersonGestureClassType;

public class ProfileHandsForwardClassType : PersonGestureClassType;

public class ProfileLeftHandForwardClassType : PersonGestureClassType;

public class ProfileRightHandForwardClassType : PersonGestureClassType;
