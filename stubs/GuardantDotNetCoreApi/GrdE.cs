// Stand-in for the dongle vendor's .NET API: the result code of its calls.
namespace Guardant;

public enum GrdE
{
	OK = 0,
	DongleNotFound = 1,
	AlgorithmNotFound,
	DongleNoMoreInst,
	IncorrectPassword,
	AlgorithmNotImplemented,
	IncorrectArgument,
	IncorrectGrdHandle,
	FileRead,
}
