/*
 * Permission exception for connecting that adds no data and passes every constructor,
 * serialization included, to PermissionException.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging;

[Serializable]
public class ConnectPermissionException : PermissionException
{
	public ConnectPermissionException()
	{
	}

	public ConnectPermissionException(string message) : base(message)
	{
	}

	public ConnectPermissionException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected ConnectPermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
