/*
 * Maps each type in KnownObjectTypes.AllObjectTypes to its short Name and back, using two lookup
 * tables built once in the static constructor. Single lookups throw ArgumentOutOfRangeException on
 * unknown input. The ToObjectTypes extension converts a whole string list and silently drops names
 * it cannot resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Конвертация из типа объектов в строки
	/// </summary>
	public static class ObjectTypesConverter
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
		static ObjectTypesConverter()
		{
			string TypeToString(Type type) => type.Name;

			// Keys are type.Name without the namespace, so names resolve only within this known
			// set.
			TypeNameToType = KnownObjectTypes.AllObjectTypes.ToDictionary(TypeToString, t => t);
			TypeToTypeName = KnownObjectTypes.AllObjectTypes.ToDictionary(t => t, TypeToString);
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
		/// Unknown names are skipped rather than reported, so for ["X", "Unknown"] with only X
		/// known the result is [X].
		/// </summary>
		public static IReadOnlyList<Type> ToObjectTypes(this IReadOnlyList<string> objectTypeNames)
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
