/*
 * Sensor view models that show a status text or a reading in Value for one channel. CreateSensor
 * picks a temperature sensor for temperature properties and a stub otherwise.
 * SubscribeVideoAnalytics and UnsubscribeVideoAnalytics attach and detach the channel's analytics
 * and property-change handlers, guarded by Subscribed so repeated calls do nothing. Each of them
 * refreshes Value from the channel's enabled and signal state.
 */
using TelreRex.Messaging;
using TelreRex.Play;
using TelreRex.UICommon;
using System;
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models.Channels
{
	public abstract class SensorBase : NotifyObject, IDisposable
	{
		public bool Subscribed { get; private set; }

		private string _name;

		public string Name
		{
			get => _name;
			protected set => SetProperty(ref _name, value);
		}

		private string? _value;

		public string? Value
		{
			get => _value;
			protected set => SetProperty(ref _value, value);
		}

		public TelreRexChannel Channel { get; }

		protected SensorBase(TelreRexChannel channel)
		{
			Channel = channel;
			// Runs before the derived constructor sets Name, so Value already holds a status text
			// when the sensor is created.
			UpdateStateValue();
		}

		public static SensorBase CreateSensor(TelreRexChannel videoChannel, SensorProperties props)
		{
			if (props is TemperatureSensorProperties) return new TemperatureSensorViewModel(videoChannel);
			return new StubSensorViewModel(videoChannel);
		}

		public void Dispose()
		{
			UnsubscribeVideoAnalytics();
		}

		private void UpdateStateValue()
		{
			// Disabled takes precedence over signal loss; only an enabled channel with a signal
			// gets the receiving-data text.
			Value = !Channel.IsEnabled ? "Канал выключен"
			        : Channel.IsSignalLost ? "Не удалось подключиться"
			        : "Получение данных";
		}

		public void SubscribeVideoAnalytics()
		{
			if (Subscribed)
				return;

			// Asks the channel for its detector notifications, without images; unsubscribing does
			// not reset this.
			Channel.DetectorNotifications = DetectorSubscriptionMode.WithoutImage;
			Channel.VideoAnalytics += ChannelOnVideoAnalytics;
			Channel.PropertyChanged += ChannelOnPropertyChanged;

			UpdateStateValue();

			Subscribed = true;
		}

		private void ChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Only these two properties feed the status text; other channel changes are ignored.
			if (e.PropertyName is "IsEnabled" or "IsSignalLost")
			{
				UpdateStateValue();
			}
		}

		public abstract void ChannelOnVideoAnalytics(object? sender, VideoAnalyticsPacket e);

		public void UnsubscribeVideoAnalytics()
		{
			if (!Subscribed)
				return;

			Channel.VideoAnalytics -= ChannelOnVideoAnalytics;
			Channel.PropertyChanged -= ChannelOnPropertyChanged;

			UpdateStateValue();

			Subscribed = false;
		}
	}

	public class TemperatureSensorViewModel : SensorBase
	{
		public TemperatureSensorViewModel(TelreRexChannel channel) : base(channel)
		{
			Name = "Датчик температуры";
		}

		public override void ChannelOnVideoAnalytics(object? sender, VideoAnalyticsPacket e)
		{
			if (e.EventType == AnalyticsEventType.SunellTemperature)
			{
				if (e.ExtraData is FemtoSensorData sensor)
					Value = sensor.Temperature;
			}

			// A reading is kept only while the channel is enabled and has a signal; otherwise the
			// status text replaces it, even when a temperature arrived in this same packet. Events
			// of other types leave Value as it was, possibly still the receiving-data status.
			Value = !Channel.IsEnabled ? "Канал выключен"
			        : Channel.IsSignalLost ? "Не удалось подключиться"
			        : Value;
		}
	}

	public class StubSensorViewModel : SensorBase
	{
		public override void ChannelOnVideoAnalytics(object? sender, VideoAnalyticsPacket e)
		{
		}

		public StubSensorViewModel(TelreRexChannel channel) : base(channel)
		{
			Name = "Неизвестный датчик";
		}
	}
}
