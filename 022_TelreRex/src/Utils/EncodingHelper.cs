namespace TelreRex.Utils;

/// <summary>
/// Whether text can travel in the servers' code page 1251.
/// </summary>
public static class EncodingHelper
{
	/// <summary>
	/// A character that code page 1251 lacks comes back from it as another one.
	/// </summary>
	public static bool IsValid1251Char(char c)
	{
		var encoding = TelreRexEncoding.Encoding1251;
		return encoding.GetString(encoding.GetBytes(new[] { c })) == c.ToString();
	}
}
