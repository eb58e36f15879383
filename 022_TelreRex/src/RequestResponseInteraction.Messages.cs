namespace TelreRex;

internal partial class RequestResponseInteraction<TServerResponse, TResult>
{
	private void ServerOnNewServerMessage(object sender, TelreRexMessage message)
	{
		if (message is TServerResponse response)
			ProcessServerResponse(response);
	}
}
