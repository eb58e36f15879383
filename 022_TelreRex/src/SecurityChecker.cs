using System;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Utils;

namespace TelreRex
{
	/// <summary>
	///     Класс предназначен для проверки прав доступа текущего пользователя к камерам,
	///     архивам и прочей функциональности TelreRex-сервера.
	/// </summary>
	internal class SecurityChecker
	{
		/// <summary>
		///     Конструктор класса.
		/// </summary>
		/// <param name="server">
		///     TelreRex-сервер, к ресурсам которого необходимо проверить доступ.
		/// </param>
		public SecurityChecker([JetBrains.Annotations.NotNull] TelreRexServer server)
		{
			// The server is required because the instance checks resolve the current user and the
			// channel list through it.
			_server = server ?? throw new ArgumentNullException("server");
		}

		/// <returns>
		///     Возвращает <see langword="true" />, в случае, когда текущий аккаунт пользователя обладает
		///     правами, необходимыми для просмотра видепотока с видеокамер указанного канала.
		/// </returns>
		/// <param name="channelID">
		///     Идентификатор видеоканала.
		/// </param>
		public bool HasCameraPlayPermissions(int channelID)
		{
			return channelID < 0 || channelID >= _server.Channels.Count || _server.Channels[channelID].CanReadArchive;
		}

		/// <summary>
		/// Returns a mask of the same length as the input, where a bit is set only if it was set in
		/// the input and the channel at that index passes HasCameraPlayPermissions.
		/// </summary>
		public TelreRexMask CamsAllowedToPlay(TelreRexMask camMask)
		{
			var result = new bool[camMask.Count];

			for (var i = 0; i < camMask.Count; i++)
			{
				// The input bit is tested first, so the permission check is skipped for channels
				// that were not requested.
				result[i] = camMask[i] && HasCameraPlayPermissions(i);
			}

			return new TelreRexMask(result);
		}

		/// <summary>
		/// With no current user, control is refused. An explicit deny is checked before the access
		/// level, so a deny wins even when the level is high enough.
		/// </summary>
		public bool HasServerControlPermissions()
		{
			TelreRexUser user = (_server as DirectConnectedServer)?.GetCurrentUser();

			if (user == null)
			{
				return false;
			}

			AccessLevel minimumAccessLevel = _server.Settings.Access.PTZ;
			AccessLevel userAccessLevel = user.AccessLevel;
			bool isAccessLevelEnough = minimumAccessLevel <= userAccessLevel;
			bool isPTZDenyMask = TelreRexMask.Create((uint)user.Deny.Misc.PTZ).Get(4);

			if (isPTZDenyMask)
			{
				return false;
			}

			return isAccessLevelEnough;
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к трансляции с камер указанного канала.
		/// </returns>
		/// <param name="channel">
		///     Проверяемый видеоканал.
		/// </param>
		public static bool CanRealtime(TelreRexChannel channel)
		{
			TelreRexServer server = channel.Server;
			// Live video is allowed only if the user level reaches the channel read level and the
			// camera is not denied for realtime.
			return HaveAccessTo(
				server,
				channel.Access.Read,
				deny => deny.Camera.IsRealtimeDenied(channel.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     ВОзвращает <see langword="true" />, если пользователь имеет доступ к управлению ориентацией указанной камеры.
		/// </returns>
		/// <param name="channel">
		///     Камера.
		/// </param>
		public static bool CanControlCamera(TelreRexChannel channel)
		{
			AccessLevel channelAccesLevel = channel.Access.PTZ;
			AccessLevel camAccessLevel = channel.Ptz.Access;
			// The stricter of the channel PTZ level and the camera PTZ level applies, so the user
			// must reach both.
			AccessLevel ptzLevel = channelAccesLevel > camAccessLevel ? channelAccesLevel : camAccessLevel;
			TelreRexServer server = channel.Server;
			return HaveAccessTo(
				server,
				ptzLevel,
				deny => deny.Camera.IsPTZDenied(channel.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к проигрыванию архива камер указанного канала.
		/// </returns>
		/// <param name="channel">
		///     Видеоканал.
		/// </param>
		public static bool CanReadArchive(TelreRexChannel channel)
		{
			TelreRexServer server = channel.Server;
			return HaveAccessTo(
				server,
				channel.Access.Play,
				deny => deny.Camera.IsPlayDenied(channel.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к настройкам камер указанного
		///     канала.
		/// </returns>
		/// <param name="channel">
		///     Видеоканал.
		/// </param>
		public static bool CanSetup(TelreRexChannel channel)
		{
			TelreRexServer server = channel.Server;
			return HaveAccessTo(
				server,
				channel.Access.Write,
				deny => deny.Camera.IsWriteDenied(channel.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает true, если пользователь имеет доступ к трансляции с аудиовхода указанного канала.
		/// </returns>
		/// <param name="audio">
		///     Видеоканал, к аудиовходу которого необходимо проверить доступ.
		/// </param>
		public static bool CanRealtime(AudioInputProperties audio)
		{
			TelreRexServer server = audio.Server;
			return HaveAccessTo(
				server,
				audio.Access.Read,
				deny => deny.Sound.IsRealtimeDenied(audio.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к звуку архива указанного канала.
		/// </returns>
		/// <param name="audio">
		///     Видеоканал, к звуку которого необходимо проверить доступ.
		/// </param>
		public static bool CanReadArchive(AudioInputProperties audio)
		{
			TelreRexServer server = audio.Server;
			return HaveAccessTo(
				server,
				audio.Access.Play,
				deny => deny.Sound.IsPlayDenied(audio.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к настройкам аудиовхода указанного канала.
		/// </returns>
		/// <param name="audio">
		///     Видеоканал, настройки аудиовхода которого необходимо проверить на предмет разрешений.
		/// </param>
		public static bool CanSetup(AudioInputProperties audio)
		{
			TelreRexServer server = audio.Server;
			return HaveAccessTo(
				server,
				audio.Access.Write,
				deny => deny.Sound.IsWriteDenied(audio.ChannelID, server.IsOldServer));
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к локальному серверу TelreRex.
		/// </returns>
		public static bool CanConnect(TelreRexServer server)
		{
			// Connecting needs the server read level, and the server deny bit (16) must be clear
			// in the Misc read mask.
			return HaveAccessTo(
				server,
				server.Settings.Access.Read,
				deny => (deny.Misc.Read & ServerDenyMask) != 0);
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к настройкам локального сервера TelreRex.
		/// </returns>
		public static bool CanSetup(TelreRexServer server)
		{
			return HaveAccessTo(
				server,
				server.Settings.Access.Write,
				deny => (deny.Misc.Write & ServerDenyMask) != 0);
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к архиву.
		/// </returns>
		public static bool CanReadArchive(TelreRexServer server)
		{
			return HaveAccessTo(
				server,
				server.Settings.Access.Play,
				deny => (deny.Misc.Play & ServerDenyMask) != 0);
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к управлению камерами через сервер TelreRex.
		/// </returns>
		public static bool CanControl(TelreRexServer server)
		{
			return HaveAccessTo(
				server,
				server.Settings.Access.PTZ,
				deny => (deny.Misc.PTZ & ServerDenyMask) != 0);
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ просмотру журнала эксплуатации сервера.
		/// </returns>
		public static bool CanReadLog(TelreRexServer server)
		{
			// The log is readable only to users who may also set up the server. ZeroLevel means no
			// further level is needed, so only the log deny bit (8), set in either the read or the
			// write mask, can refuse access.
			return CanSetup(server) &&
			       HaveAccessTo(
				       server,
				       AccessLevel.ZeroLevel,
				       deny => ((deny.Misc.Read | deny.Misc.Write) & LogDenyMask) != 0);
		}

		/// <returns>
		///     Возвращает <see langword="true" />, если пользователь имеет доступ к получению записей журнала эксплуатации сервера
		///     из архива.
		/// </returns>
		public static bool CanPlayLog(TelreRexServer server)
		{
			// Playing the log from the archive needs server setup and archive playback first.
			// After that, the log deny bit in either the write or the play mask refuses it.
			return CanSetup(server) && CanReadArchive(server) &&
			       HaveAccessTo(
				       server,
				       AccessLevel.ZeroLevel,
				       deny => ((deny.Misc.Write | deny.Misc.Play) & LogDenyMask) != 0);
		}

		/// <summary>
		/// This is the shared rule for every static check. With no current user the answer is
		/// false. If getDeny reports a deny, the answer is false whatever the level. Otherwise the
		/// user level must be at least featureAccessLevel.
		/// </summary>
		private static bool HaveAccessTo(TelreRexServer server, AccessLevel featureAccessLevel,
			Func<TelreRexUser.DenyAccess, bool> getDeny)
		{
			TelreRexUser user = (server as DirectConnectedServer)?.GetCurrentUser();

			if (user == null)
			{
				return false;
			}

			AccessLevel minimumAccessLevel = featureAccessLevel;
			AccessLevel userAccessLevel = user.AccessLevel;
			bool isAccessLevelEnough = minimumAccessLevel <= userAccessLevel;
			TelreRexUser.DenyAccess deny = user.Deny;
			// The deny mask is evaluated even when the level already fails, so getDeny must not
			// have side effects that depend on the outcome.
			bool isDenied = getDeny(deny);

			if (isDenied)
			{
				return false;
			}

			return isAccessLevelEnough;
		}

		/// <summary>
		/// Tests the same bits as the static Can* checks, but on a supplied deny set instead of the
		/// current user. The two must stay consistent.
		/// </summary>
		public static bool IsServerConnectDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Read;

			return (mask & ServerDenyMask) != 0;
		}

		public static bool IsServerSetupDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Write;

			return (mask & ServerDenyMask) != 0;
		}

		public static bool IsServerPlayArchiveDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Play;

			return (mask & ServerDenyMask) != 0;
		}

		public static bool IsServerControlDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.PTZ;

			return (mask & ServerDenyMask) != 0;
		}

		/// <summary>
		/// The log connect deny is taken from the read and write masks together, matching
		/// CanReadLog.
		/// </summary>
		public static bool IsServerLogConnectDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Read | userDeny.Misc.Write;

			return (mask & LogDenyMask) != 0;
		}

		/// <summary>
		/// The log archive deny is taken from the write and play masks together, matching
		/// CanPlayLog.
		/// </summary>
		public static bool IsServerLogPlayArchiveDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Write | userDeny.Misc.Play;

			return (mask & LogDenyMask) != 0;
		}

		public static bool IsDevicesConnectDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Read;

			return (mask & DevicesDenyMask) != 0;
		}

		public static bool IsDevicesSetupDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Write;

			return (mask & DevicesDenyMask) != 0;
		}

		public static bool IsDevicesPlayArchiveDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.Play;

			return (mask & DevicesDenyMask) != 0;
		}

		public static bool IsDevicesControlDeniedFor(TelreRexUser.DenyAccess userDeny)
		{
			var mask = userDeny.Misc.PTZ;

			return (mask & DevicesDenyMask) != 0;
		}

		/// <summary>
		///     Бит запрета доступа к серверу.
		/// </summary>
		private const int ServerDenyMask = 16;

		/// <summary>
		///     Бит запрета доступа к журналу эксплуатации.
		/// </summary>
		private const int LogDenyMask = 8;

		/// <summary>
		///     Бит запрета доступа к устройствам.
		/// </summary>
		private const int DevicesDenyMask = 4;

		private readonly TelreRexServer _server;
	}
}
