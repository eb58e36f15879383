/*
 * Keeps a firmware-update connection to a device. On connect it requests a fixed set of identity
 * values, stores each ValueReply as it arrives and exposes the values as properties. UploadLicense
 * sends a license and waits for the next FirmwareUpdateSignal, which OnNewMessage stores through a
 * change-notifying property; the wait fails if the connection drops.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
	/// <summary>
	/// Special connection to the device that is used to update devices firmware.
	/// </summary>
	[PublicAPI]
	public class UpdateConnection : ConnectionBase
	{
		private int _videoInputs;
		private int _hpro;
		private string? _title1251;
		private string? _captionText;
		private FirmwareUpdateSignal? _firmwareUpdateSignal; 

		// ReSharper disable once MemberCanBePrivate.Global
		public string Host { get; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public ushort Port { get; }

		/// <summary>
		/// Prefers the re-encoded title, then the caption text, and is empty when neither has been
		/// received.
		/// </summary>
		public string Name => _title1251 ?? _captionText ?? string.Empty;

		// ReSharper disable once MemberCanBePrivate.Global
		public string Sticker { get; private set; } = string.Empty;

		// ReSharper disable once MemberCanBePrivate.Global
		public string Inn { get; private set; } = string.Empty;

		// ReSharper disable once MemberCanBePrivate.Global
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string RKey { get; private set; } = string.Empty;
		/// <summary>
		/// Stays 0.0 until a version reply is stored.
		/// </summary>
		private Version _version = new Version(0, 0);

		// ReSharper disable once MemberCanBePrivate.Global
		public Version Version => _version;
		public int VideoInputs => _videoInputs;
		public int HPro => _hpro;

		// ReSharper disable once MemberCanBePrivate.Global

		private NetworkCredential Credential { get; }

		/// <summary>
		/// Setting it raises the property change that UploadLicense waits on.
		/// </summary>
		private FirmwareUpdateSignal? FirmwareUpdateSignal
		{
			get => _firmwareUpdateSignal;
			set => SetProperty(ref _firmwareUpdateSignal, value);
		}

		/// <summary>
		/// A null host or credential throws at construction.
		/// </summary>
		public UpdateConnection([NotNull]string host, ushort port, [NotNull]NetworkCredential credential)
		{
			Host = host ?? throw new ArgumentNullException(nameof(host));
			Port = port;
			Credential = credential ?? throw new ArgumentNullException(nameof(credential));
		}

		public void RebootServer()
		{
			SendRequest(new TelreRex.Messaging.RebootCommand(true));
		}

		/// <summary>
		/// Completes normally on a successful signal. It throws FirmwareUpdateException on a failed
		/// one, and SocketException when IsConnected turns false.
		/// </summary>
		public async Task UploadLicense(string license, CancellationToken cancellationToken)
		{
			var tcs = new TaskCompletionSource<int>();
			using var _ = cancellationToken.TrySetCanceled(tcs);

			void PropertyOnChanged(object? sender, PropertyChangedEventArgs args)
			{
				if (args.PropertyName == nameof(IsConnected) && !IsConnected)
				{
					tcs.TrySetException(new SocketException());
					return;
				}

				if (args.PropertyName != nameof(FirmwareUpdateSignal))
					return;

				if (FirmwareUpdateSignal!.IsSuccessful)
					tcs.TrySetResult(0);
				else
					tcs.TrySetException(new FirmwareUpdateException());
			}

			// Subscribed before sending so a fast signal is not missed; removed again in finally.
			PropertyChanged += PropertyOnChanged;

			try
			{
				// A send that throws is routed into the task, so the await rethrows it and the
				// handler is still detached.
				try
				{
					SendRequest(new TelreRex.Messaging.UpdateLicenseCommand(license));
				}
				catch (Exception ex)
				{
					tcs.TrySetException(ex);
				}

				await tcs.Task.ConfigureAwait(false);
			}
			finally
			{
				PropertyChanged -= PropertyOnChanged;
			}
		}

		/// <summary>
		/// Each key requested here has a case in UpdateSetting. The connect step completes with the
		/// time request.
		/// </summary>
		internal override Task ContinueConnectAsync(ITransport session, CancellationToken cancellationToken)
		{
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.video.version"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.inn"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.sticker"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.title1251"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.caption.text"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("rkey"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("server.hpro"));
			session.SendRequest(new TelreRex.Messaging.GetCommand("video.inputs"));

			return session.RequestTimeAsync(cancellationToken);
		}

		/// <summary>
		/// Unknown keys are ignored. In the numeric cases, int.TryParse leaves the field at 0 when
		/// the value does not parse.
		/// </summary>
		private void UpdateSetting(string key, string value)
		{
			switch (key)
			{
				case "server.video.version":
					// An unparsable reply gives zero values.
					if (!Version.TryParse(RemoveParenthesis(value), out var parsedVersion))
						parsedVersion = new Version(0, 0);
					_version = parsedVersion;
					break;
				case "server.inn":
					Inn = RemoveParenthesis(value);
					break;
				case "server.sticker":
					Sticker = RemoveParenthesis(value);
					break;
				case "server.title1251":
					_title1251 = RemoveParenthesis(TelreRexEncoding.ReencodeTo1251(value));
					break;
				case "server.caption.text":
					_captionText = RemoveParenthesis(value);
					break;
				case "rkey":
					RKey = RemoveParenthesis(value);
					break;
				case "server.hpro":
					int.TryParse(RemoveParenthesis(value), out _hpro);
					break;
				case "video.inputs":
					int.TryParse(RemoveParenthesis(value), out _videoInputs);
					break;
			}
		}

		/// <summary>
		/// Strips every double-quote character from both ends, so a value wrapped in quotes loses
		/// them while inner quotes remain.
		/// </summary>
		private static string RemoveParenthesis(string value) 
			=> value.Trim('"');

		/// <summary>
		/// Value replies update the cached settings, firmware signals go to the notifying property,
		/// and other messages are ignored.
		/// </summary>
		internal override void OnNewMessage(TelreRexMessage message)
		{
			switch (message)
			{
				case ValueReply valueReply:
					UpdateSetting(valueReply.Key, valueReply.Value);
					break;
				case FirmwareUpdateSignal signal:
					FirmwareUpdateSignal = signal;
					break;
			}
		}

		/// <summary>
		/// Each call creates a new DirectConnectedTcpSession for the configured host, port and
		/// credential.
		/// </summary>
		internal override ITransport CreateTransport()
			=> new DirectConnectedTcpSession(Host, Port, GetCredential());

		// ReSharper disable once MemberCanBePrivate.Global
		internal override NetworkCredential GetCredential()
			=> Credential;
	}
}
