/*
 * Access levels for playing, PTZ, reading and writing, raising change notifications.
 */
using System.ComponentModel;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Security
{
	public interface ITelreRexAccessSettings : INotifyPropertyChanged
	{
		AccessLevel Play { get; }
		AccessLevel PTZ { get; }
		AccessLevel Read { get; }
		AccessLevel Write { get; }
	}
}
