using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelreRex.ClientCore.Helpers
{
	using Client.SDK;
	using Client.SDK.Events;

	public static class AnalyticsTypeHelper
	{
		private static readonly IReadOnlyDictionary<Type, Func<MarkerEvent>> EventCtors;

		public static MarkerEvent CreateEvent(Type eventType)
		{
			if (EventCtors.TryGetValue(eventType, out var value))
			{
				return value.Invoke();
			}
			return new UnknownAnalyticsEvent(Marker.Empty, Marker.Empty);
		}

		static AnalyticsTypeHelper()
		{
			EventCtors = typeof(MarkerEvent).Assembly
			                                .ExportedTypes
			                                .Where(x => !x.IsAbstract)
			                                .Where(x => typeof(OrionEvent).IsAssignableFrom(x) ||
			                                            typeof(ChannelSystemEvent).IsAssignableFrom(x) ||
			                                            typeof(PinEvent).IsAssignableFrom(x) ||
			                                            typeof(AnalyticsEvent).IsAssignableFrom(x))
			                                .ToDictionary(x => x, GetCtor);
		}

		private static Func<MarkerEvent> GetCtor(Type type)
		{
			if (typeof(OrionEvent).IsAssignableFrom(type))
			{
				return GetCtor(type, new object[] { Marker.Empty });
			}
			if (typeof(ChannelSystemEvent).IsAssignableFrom(type))
			{
				return GetCtor(type, new object[] { Marker.Empty });
			}
			if (typeof(PinEvent).IsAssignableFrom(type))
			{
				return GetCtor(type, new object[] { Marker.Empty });
			}
			if (typeof(AnalyticsEvent).IsAssignableFrom(type))
			{
				return GetCtor(type, new object[] { Marker.Empty, Marker.Empty });
			}
			throw new ArgumentOutOfRangeException(nameof(type));
		}

		private static Func<MarkerEvent> GetCtor(Type type, object[] args)
		{
			var ctors = type.GetConstructors();
			var ctor = ctors.Where(x =>
			                 {
				                 var parameters = x.GetParameters();
				                 if (parameters.Length != args.Length)
				                 {
					                 return false;
				                 }
				                 for (var i = 0; i < args.Length; i++)
				                 {
					                 if (parameters[i].ParameterType != args[i].GetType())
					                 {
						                 return false;
					                 }
				                 }
				                 return true;
			                 })
			                .First();
			return () => (MarkerEvent)ctor.Invoke(args);
		}
	}
}
