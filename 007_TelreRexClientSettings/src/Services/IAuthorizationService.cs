/*
 * Describes password-based access: whether a password is registered, whether the user is logged
 * in, and property-change notifications.
 */
using System;
using System.ComponentModel;

namespace TelreRex.ClientSettings.Services
{
	interface IAuthorizationService : INotifyPropertyChanged, IDisposable
	{
		bool HasPassword { get; }
		bool IsLoggedIn { get; }
		bool CheckPassword(string password);
		void Login(string password);
		void RegisterPassword(string password);
		void DeletePassword();
	}
}
