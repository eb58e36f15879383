/*
 * Holds an editable snapshot of one user's access level, traffic limit, network adapter
 * restriction and optional new password, read from a TelreRexUser. ApplyAsync finds the user again
 * by Id, writes only the fields that differ under that user's current index and returns a copy.
 * The nested watcher reports changes to the user fields the snapshot tracks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings;
using TelreRex.Settings.Security;
using NetworkAdaptersRestriction = TelreRex.NetworkAdaptersRestriction;

namespace TelreRex
{
	public class UserSettings : SettingsSnapshot<UserSettings, DirectConnectedServer>
	{
		public int Id { get; }
		public string Name { get; }
		public bool HasUserBeenRemoved { get; }

		public AccessLevel AccessLevel { get; set; }
		public int TxLimit { get; set; }
		public NetworkAdaptersRestriction NetworkAdaptersRestriction { get; set; }
		/// <summary>
		/// Write-only from outside; a null or empty value leaves the password unchanged.
		/// </summary>
		public string? NewPassword { private get; set; }

		public UserSettings(TelreRexUser user)
		{
			Id = user.ID;
			Name = user.Login ?? string.Empty;
			// A disabled user is reported as removed.
			HasUserBeenRemoved = !user.IsEnabled;

			AccessLevel = user.AccessLevel;
			TxLimit = user.TxLimit;
			NetworkAdaptersRestriction = user.Deny.Net.Adapters;
		}

		private UserSettings(int id, string name, bool hasUserBeenRemoved)
		{
			Id = id;
			Name = name;
			HasUserBeenRemoved = hasUserBeenRemoved;
		}

		/// <summary>
		/// The index is looked up on every apply because each key path uses the user's position,
		/// not the Id. Example: user Id 7 at index 2 gets security.user.[2].txlimit. A user who is
		/// no longer present throws UserNotFoundException.
		/// </summary>
		internal override Task<UserSettings> ApplyAsync(DirectConnectedServer server,
			CancellationToken cancellationToken)
		{
			if (!server.Security.Users.TryGetUserById(Id, out var user, out var userIndex))
				throw new UserNotFoundException(Name, Id);

			if (!string.IsNullOrEmpty(NewPassword))
				SetValue(server, $"security.user.[{userIndex}].password", NewPassword!);

			if (AccessLevel != user.AccessLevel)
				SetValue(server, $"security.user.[{userIndex}].accesslevel", AccessLevel.ToServerValue());

			if (TxLimit != user.TxLimit)
				SetValue(server, $"security.user.[{userIndex}].txlimit", TxLimit);

			if (NetworkAdaptersRestriction != user.Deny.Net.Adapters)
				SetValue(server, $"security.user.[{userIndex}].deny.net.adapters", (int)NetworkAdaptersRestriction);

			// The returned copy still carries NewPassword.
			return Task.FromResult(Clone());
		}

		public UserSettings Clone()
			=> new UserSettings(Id, Name, HasUserBeenRemoved)
			   {
				   AccessLevel = AccessLevel,
				   TxLimit = TxLimit,
				   NetworkAdaptersRestriction = NetworkAdaptersRestriction,
				   NewPassword = NewPassword
			   };

		public bool Equals(UserSettings other)
			=> Id == other.Id &&
			   AreStringSettingsEqual(Name, other.Name) &&
			   HasUserBeenRemoved == other.HasUserBeenRemoved &&
			   AccessLevel.Equals(other.AccessLevel) &&
			   TxLimit == other.TxLimit &&
			   NetworkAdaptersRestriction == other.NetworkAdaptersRestriction &&
			   AreStringSettingsEqual(NewPassword, other.NewPassword);

		public override bool Equals(object? obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((UserSettings)obj);
		}

		/// <summary>
		/// Hashes only the Id, which equal snapshots always share.
		/// </summary>
		public override int GetHashCode()
			=> Id.GetHashCode();

		public static IPropertyWatcher CreateWatcher(DirectConnectedServer server, TelreRexUser user)
			=> new Watcher(server, user.ID);

		/// <summary>
		/// Forwards changes to AccessLevel, TxLimit, IsEnabled and the adapter restriction; Dispose
		/// detaches both subscriptions.
		/// </summary>
		private class Watcher : PropertyWatcherBase
		{
			private readonly TelreRexUser _user;

			public Watcher(DirectConnectedServer server, int userId)
			{
				// Throws when the user is not found, with an empty name since only the Id is known
				// here.
				if (!server.Security.Users.TryGetUserById(userId, out _user, out _))
					throw new UserNotFoundException(string.Empty, userId);

				_user.PropertyChanged += UserOnPropertyChanged;
				_user.Deny.Net.PropertyChanged += NetOnPropertyChanged;
			}

			private void NetOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
			{
				if (args.PropertyName == nameof( TelreRexNetDeny.Adapters))
					InvokePropertyChanged(sender, args);
			}

			private void UserOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
			{
				if ( args.PropertyName == nameof( TelreRexUser.AccessLevel) ||
				    args.PropertyName == nameof( TelreRexUser.TxLimit) ||
				    args.PropertyName == nameof( TelreRexUser.IsEnabled))
				{
					InvokePropertyChanged(sender, args);
				}
			}

			public override void Dispose()
			{
				_user.PropertyChanged -= UserOnPropertyChanged;
				_user.Deny.Net.PropertyChanged -= NetOnPropertyChanged;

				base.Dispose();
			}
		}
	}
}
