/*
 * Holds three boolean device flags, each mapped by ServerSetting to a server key. The values
 * change only through private setters, and each setter goes through SetProperty.
 */
using System.Runtime.CompilerServices;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings;

namespace TelreRex
{
	/// <summary>
	/// Класс, описывающий настройки видеоустройства.
	/// </summary>
	public class VideoDeviceProperties : NotifyObject
	{
		private bool _isEnabled;

		[ServerSetting("enabled")]
		public bool IsEnabled
		{
			get => _isEnabled;
			private set => SetProperty(ref _isEnabled, value);
		}

		private bool _isCx;

		[ServerSetting("isCX")]
		public bool IsCX
		{
			get => _isCx;
			private set => SetProperty(ref _isCx, value);
		}

		private bool _isHsi;

		[ServerSetting("isHSI")]
		public bool IsHSI
		{
			get => _isHsi;
			private set => SetProperty(ref _isHsi, value);
		}
	}
}
