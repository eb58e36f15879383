/*
 * Base exception for permission failures, from which the archive, configure, connect and control
 * exceptions here derive. Every constructor, serialization included, forwards to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging;

[Serializable]
public class PermissionException : Exception
{
	public PermissionException()
	{
	}

	public PermissionException(string message) : base(message)
	{
	}

	public PermissionException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected PermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
