/*
 * Maps each type in KnownGestureReactionTypes.GestureReactionEventsTypes to its short Name and
 * back, using two lookup tables built once in the static constructor. Single lookups throw
 * ArgumentOutOfRangeException on unknown input. ToObjectTypes converts a whole list and silently
 * drops names it cannot resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Конвертация из типа объектов в строки
	/// </summary>
	public static class GestureReactionTypesConverter
	{
		/// <summary>
		/// Имени типа по объекту
		/// </summary>
		private static readonly IReadOnlyDictionary<string, Type> TypeNameToType;

		/// <summary>
		/// Типы объектов по имени типа
		/// </summary>
		private static readonly IReadOnlyDictionary<Type, string> TypeToTypeName;

		/// <summary>
		/// Runs once before first use. ToDictionary throws if two listed types share the same Name,
		/// which makes the type fail to initialize.
		/// </summary>
		static GestureReactionTypesConverter()
		{
			string TypeToString(Type type) => type.Name;

			// Keys are type.Name without the namespace, so names resolve only within this known
			// set.
			TypeNameToType = KnownGestureReactionTypes.GestureReactionEventsTypes.ToDictionary(TypeToString, t => t);
			TypeToTypeName = KnownGestureReactionTypes.GestureReactionEventsTypes.ToDictionary(t => t, TypeToString);
		}

		public static Type ToObjectType(string objectName)
		{
			if (TypeNameToType.TryGetValue(objectName, out var objectType)) return objectType;

			throw new ArgumentOutOfRangeException(nameof(objectName), "Unknown object type name!");
		}

		public static string ToObjectName(Type @object)
		{
			if (TypeToTypeName.TryGetValue(@object, out var objectType)) return objectType;

			throw new ArgumentOutOfRangeException(nameof(@object), "Unknown object type!");
		}

		/// <summary>
		/// The result can be shorter than the input. For ["X", "Unknown"] with only X known, it
		/// returns [X]. Capacity is sized to the input count.
		/// </summary>
		public static IReadOnlyList<Type> ToObjectTypes(IReadOnlyList<string> objectTypeNames)
		{
			var list = new List<Type>(objectTypeNames.Count);
			foreach (var objectTypeName in objectTypeNames)
			{
				try
				{
					var objectType = ToObjectType(objectTypeName);
					list.Add(objectType);
				}
				catch (ArgumentOutOfRangeException)
				{
				}
			}

			return list;
		}
	}
}
