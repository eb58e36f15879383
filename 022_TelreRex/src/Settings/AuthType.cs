/*
 * HTTP authentication scheme; Digest is 0 and the default.
 */
namespace TelreRex.Settings
{
	public enum AuthType
	{
		Digest,
		Basic,
		NoAuth
	}
}
