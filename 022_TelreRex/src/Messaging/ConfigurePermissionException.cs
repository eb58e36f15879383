/*
 * Permission exception for configuration access that carries no extra state and passes each
 * constructor, serialization included, to PermissionException.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging;

[Serializable]
public class ConfigurePermissionException : PermissionException
{
	public ConfigurePermissionException()
	{
	}

	public ConfigurePermissionException(string message) : base(message)
	{
	}

	public ConfigurePermissionException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected ConfigurePermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
