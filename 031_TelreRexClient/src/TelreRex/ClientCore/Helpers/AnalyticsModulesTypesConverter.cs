using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.ClientCore.Helpers
{
	using Client.SDK;

	public static class AnalyticsModulesTypesConverter
	{
		private static readonly IReadOnlyDictionary<string, AnalyticsModule>
			TypeNameToType;
		private static readonly IReadOnlyDictionary<AnalyticsModule, string>
			TypeToTypeName;

		static AnalyticsModulesTypesConverter()
		{
			static string TypeToString(AnalyticsModule module)
				=> module.GetType().Name;

			var values = AnalyticsModules.Modules;

			TypeNameToType = values.ToDictionary(TypeToString, t => t);
			TypeToTypeName = values.ToDictionary(t => t, TypeToString);
		}

		public static AnalyticsModule ToModuleType(string typeName)
		{
			var result = TypeNameToType.GetValueOrDefault(typeName);

			if (result == null)
			{
				throw new ArgumentOutOfRangeException(
					nameof(typeName),
					"Unknown event type name!");
			}

			return result;
		}

		public static string ToModuleName(AnalyticsModule module)
		{
			var result = TypeToTypeName.GetValueOrDefault(module);

			if (result == null)
			{
				throw new ArgumentOutOfRangeException(
					nameof(module),
					"Unknown event type!");
			}

			return result;
		}
	}
}
