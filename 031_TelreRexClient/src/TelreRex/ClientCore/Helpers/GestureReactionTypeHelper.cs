using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelreRex.ClientCore.Helpers
{
	using Client.SDK.Events;

	public static class GestureReactionTypeHelper
	{
		private static readonly IReadOnlyDictionary<Type, Func<GestureReactionClassType>> ReactionCtors;

		public static GestureReactionClassType CreateReaction(Type? eventType)
		{
			if (eventType == null)
			{
				return new NoReactionType();
			}

			if (ReactionCtors.TryGetValue(eventType, out var value))
			{
				return value.Invoke();
			}
			return new NoReactionType();
		}

		static GestureReactionTypeHelper()
		{
			ReactionCtors = typeof(GestureReactionClassType).Assembly
			                                                .ExportedTypes
			                                                .Where(x => !x.IsAbstract)
			                                                .Where(x => typeof(GestureReactionClassType).IsAssignableFrom(x))
			                                                .ToDictionary(x => x, GetCtor);
		}

		private static Func<GestureReactionClassType> GetCtor(Type type)
		{
			if (typeof(GestureReactionClassType).IsAssignableFrom(type))
			{
				return GetCtor(type, Array.Empty<object>());
			}
			throw new ArgumentOutOfRangeException(nameof(type));
		}

		private static Func<GestureReactionClassType> GetCtor(Type type, object[] args)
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
			return () => (GestureReactionClassType)ctor.Invoke(args);
		}
	}
}
