namespace TelreRex;

internal abstract partial class PollBasedRequestResponseInteractionBase<TRequest, TServerResponse, TResult>
{
	private void ServerOnNewServerMessage(object sender, TelreRexMessage message)
	{
		if (message is TServerResponse response)
			ProcessServerResponse(response);
	}
}
