// Stand-in for the dongle vendor's .NET API: the error codes of code loaded into a dongle.
namespace Guardant;

public enum DongleError
{
	GcVerific = 100,
	GcTimeout,
	GcFlashSizeErr,
	GcItemDtrSizeErr,
	GcBadRamArea,
	GcBadFlashArea,
	GcMemoryOverlap,
	GcTooLongBmapFile,
	GcZeroSizeImage,
	GcFileCorruption,
	GcCodeEmulBadProtCode,
	GcOverbuffer,
	GcVmBadTrans,
	GcOverbufferRam,
	GcOverbufferRom,
	GcMemoryOverlapRam,
	GcErrImgFileFormat,
	GcBadUserRamArea,
	GcTooManyGcaRunNest,
}
