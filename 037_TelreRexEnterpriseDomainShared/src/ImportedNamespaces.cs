// The namespace TelreRex.Licenses is imported by EventsHandling/LicensePlateRecognitionEventArgs.cs,
// which uses none of its members; this declaration only makes it exist.
namespace TelreRex.Licenses
{
}
