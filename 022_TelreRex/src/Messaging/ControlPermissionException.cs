/*
 * Permission exception for control actions that adds no data and passes every constructor,
 * serialization included, to PermissionException.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging;

[Serializable]
public class ControlPermissionException : PermissionException
{
	public ControlPermissionException()
	{
	}

	public ControlPermissionException(string message) : base(message)
	{
	}

	public ControlPermissionException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected ControlPermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
