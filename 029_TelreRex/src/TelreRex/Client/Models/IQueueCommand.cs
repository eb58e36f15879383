using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.Models;

public interface IQueueCommand
{
	/// <summary>
	/// A unit of work run in turn, cancellable by the token.
	/// </summary>
	public Task ExecuteAsync(CancellationToken cancellationToken);
}
