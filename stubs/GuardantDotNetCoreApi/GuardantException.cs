// Stand-in for the dongle vendor's .NET API: the exception its calls throw, with their result code.
namespace Guardant;

public class GuardantException : Exception
{
	public GuardantException(GrdE errorCode) : base("Guardant error " + errorCode)
	{
		ErrorCode = errorCode;
	}

	public GrdE ErrorCode { get; }
}
