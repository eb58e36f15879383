/*
 * Permission exception for archive access that adds no data of its own and passes every
 * constructor, the serialization one included, to PermissionException.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging;

[Serializable]
public class ArchivePermissionException : PermissionException
{
	public ArchivePermissionException()
	{
	}

	public ArchivePermissionException(string message) : base(message)
	{
	}

	public ArchivePermissionException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected ArchivePermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
