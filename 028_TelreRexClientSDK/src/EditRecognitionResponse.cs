namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Ответ от сервера о событиии объекта
	/// </summary>
	public class EditRecognitionResponse
	{
	}
}
