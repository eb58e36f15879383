namespace TelreRex
{
	/// <summary>
	/// A preset of an ONVIF camera: the name shown to the user and the token that the camera
	/// knows it by.
	/// </summary>
	public class OnvifPrepositionTokenDescriptor
	{
		public string Name { get; }

		public string Token { get; }

		public OnvifPrepositionTokenDescriptor(string name, string token)
		{
			Name = name;
			Token = token;
		}
	}
}
