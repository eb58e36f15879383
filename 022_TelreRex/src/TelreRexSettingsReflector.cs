/*
 * Applies a dotted setting key to the TelreRexServer object graph by reflection, either assigning
 * a parsed string or resetting the target to a per-type default. Key segments are matched one at a
 * time against properties that carry ServerSettingAttribute, stepping through plain objects,
 * arrays, the users collection and the preset-tours collection until a property whose type has a
 * Conversions entry is reached. One walk, TrySetViaReflection, serves both operations; the public
 * methods differ only in the set of handlers they pass, so a new leaf type needs entries in both
 * Conversions and DefaultsValues.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Utils;

using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace TelreRex;

internal static class TelreRexSettingsReflector
{
	#region Private types

	/// <summary>
	/// Pairs a matched property with its attribute's encoding flags, so the walk can re-encode the
	/// value before assigning it.
	/// </summary>
	private sealed record PropertyDescription(PropertyInfo PropertyInfo, bool IsEncoding1251, bool IsEncodingUtf8)
	{
		#region Properties

		public Type PropertyType => PropertyInfo.PropertyType;

		#endregion

		#region Public methods

		public object? GetValue(object obj) => PropertyInfo.GetValue(obj);

		#endregion
	}

	#endregion

	#region Private delegates

	private delegate bool SetValueHandler(
		[NotNull] object @object,
		[NotNull] PropertyInfo propertyInfo,
		string value);

	private delegate bool SetIndexedValueHandler(
		[NotNull] object @object,
		[NotNull] PropertyInfo propertyInfo,
		object?[]? indexes,
		string value);

	private delegate bool SetArrayElementHandler(
		[NotNull] Array array,
		int index,
		[NotNull] Type type,
		string value);

	#endregion

	#region Private static fields

	private static readonly AttributeCache<ServerSettingAttribute> Cache = new AttributeCache<ServerSettingAttribute>();

	/// <summary>
	/// Parsers from raw setting text to each leaf type; the key set also decides which types count
	/// as leaves. Parse failures such as int.Parse on non-digits throw out of TryConvertTo instead
	/// of returning false. Example: "1" gives true for bool and any other text false; "90" gives a
	/// 90-second TimeSpan.
	/// </summary>
	private static readonly Dictionary<Type, Func<string, object>> Conversions = new Dictionary<Type, Func<string, object>>
	{
		[typeof(string)] = value => value.Trim('"'),
		[typeof(int)] = value => int.Parse(value),
		[typeof(uint)] = value => uint.Parse(value),
		[typeof(bool)] = value => value == "1",
		[typeof(DateTime)] = value => TimeConverter.TimeIndexToTime(uint.Parse(value)),
		[typeof(TimeSpan)] = value => TimeSpan.FromSeconds(int.Parse(value)),
		[typeof(AccessLevel)] = value => AccessLevel.Parse(value),
        [typeof(Version)] = value => new Version(value.Trim('"')),
		[typeof(DominationApiFeatures)] = value => Enum.Parse<DominationApiFeatures>(value.ToString())
	};

	/// <summary>
	/// Values written by the reset handlers, keyed like Conversions; a type missing here resets to
	/// null.
	/// </summary>
	private static readonly Dictionary<Type, object?> DefaultsValues = new Dictionary<Type, object?>
	{
		[typeof(string)] = null,
		[typeof(int)] = 0,
		[typeof(uint)] = 0U,
		[typeof(bool)] = false,
		[typeof(DateTime)] = DateTime.MinValue,
		[typeof(TimeSpan)] = TimeSpan.Zero,
		[typeof(AccessLevel)] = AccessLevel.ZeroLevel,
        [typeof(Version)] = new Version(),
		[typeof(DominationApiFeatures)] = DominationApiFeatures.None
	};

	#endregion

	#region Public methods

	/// <summary>
	/// Value is passed by ref because the walk may re-encode it, and the caller gets the re-encoded
	/// text back. Returns false when any key segment fails to resolve.
	/// </summary>
	public static bool UpdateSetting(
		[NotNull] this TelreRexServer server,
		[NotNull, ItemNotNull] IReadOnlyList<string> key,
		[NotNull] ref string value)
	{
		if (server == null)
			throw new ArgumentNullException(nameof(server));
		if (key == null)
			throw new ArgumentNullException(nameof(key));
		if (value == null)
			throw new ArgumentNullException(nameof(value));

		return TrySetViaReflection(server, key, ref value, SetProperty, SetIndexer, SetArrayElement);
	}

	public static bool OnRemoveSetting(
		[NotNull] this TelreRexServer server,
		[NotNull, ItemNotNull] IReadOnlyList<string> key)
	{
		if (server == null)
			throw new ArgumentNullException(nameof(server));
		if (key == null)
			throw new ArgumentNullException(nameof(key));

		// Reset handlers ignore the value; the empty string only fills the shared signature.
		var value = string.Empty;
		return TrySetViaReflection(server, key, ref value, ResetProperty, ResetIndexer, ResetArrayElement);
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Each iteration consumes one key segment, or two when the property is an array or index-based
	/// collection and the next segment is its index. Example: for [A, "3", B], where A names a
	/// TelreRexUsersCollection property, "3" selects user 3, then B is matched on that user and, if
	/// its type is a leaf, the handler runs. Running out of segments before a leaf returns false.
	/// </summary>
	private static bool TrySetViaReflection(
		[NotNull] object root,
		[NotNull, ItemNotNull] IReadOnlyList<string> key,
		ref string value,
		[NotNull] SetValueHandler setValue,
		[NotNull] SetIndexedValueHandler setIndexedValue,
		[NotNull] SetArrayElementHandler setArrayElement)
	{
		object? obj = root;

		for (var index = 0; index < key.Count; index++)
		{
			// An unset property or a collection lookup that returned null ends the walk without
			// writing anything.
			if (obj == null)
				return false;

			if (!TryGetMatchingProperty(obj, key, index, out PropertyDescription? desc, out object?[]? indexes))
				return false;

			if (IsKnownType(desc.PropertyType))
			{
				// If both flags are set, the 1251 re-encoding runs first and the UTF-8 one second.
				if (desc.IsEncoding1251)
					value = TelreRexEncoding.ReencodeTo1251(value);
                if (desc.IsEncodingUtf8)
                    value = TelreRexEncoding.ReencodeToUtf8(value);
                if (indexes != null)
					return setIndexedValue(obj, desc.PropertyInfo, indexes, value);
				return setValue(obj, desc.PropertyInfo, value);
			}

			if (desc.PropertyType.IsArray)
			{
				if (++index >= key.Count)
					return false;

				// The token parser bounds array indexes between 0 and 256; the array's real upper
				// bound is checked below.
				if (!TokenHelper.TryParseArrayIndexToken(key[index], 0, 256, out var idx))
					return false;

				var array = (Array) desc.GetValue(obj)!;
				Type? elementType = array.GetType().GetElementType();

				if (elementType == null)
					return false;

				if (array.GetUpperBound(0) < idx)
				{
					return false;
				}

				if (IsKnownType(elementType))
				{
					if (desc.IsEncoding1251)
						value = TelreRexEncoding.ReencodeTo1251(value);
                    if (desc.IsEncodingUtf8)
                        value = TelreRexEncoding.ReencodeToUtf8(value);
                    return setArrayElement(array, idx, elementType, value);
				}

				// The element is not a leaf, so the walk continues inside it with the next
				// segment.
				obj = array.GetValue(idx);
			}
			else if (desc.PropertyType == typeof(TelreRexUsersCollection))
			{
				if (++index >= key.Count)
					return false;

				if (!TokenHelper.TryParseArrayIndexToken(key[index], 0, int.MaxValue, out var idx))
					return false;

				obj = desc.GetValue(obj);
				// Users and preset tours are created on demand, so setting a missing index adds an
				// entry even if later segments fail; removing a key of a missing user (one already
				// dropped when its "enabled" went) finds nothing.
				var users = (TelreRexUsersCollection)obj!;
				obj = setValue == (SetValueHandler)ResetProperty ? users.GetUserByIndex(idx) : users.GetOrCreateUser(idx);
			}
            else if (desc.PropertyType == typeof(PresetToursPropertiesCollection))
			{
				if (++index >= key.Count)
					return false;

				if (!TokenHelper.TryParseArrayIndexToken(key[index], 0, int.MaxValue, out var idx))
					return false;

				obj = desc.GetValue(obj);
				// Unlike users, preset tours are fetched or created for both set and reset.
				obj = ((PresetToursPropertiesCollection)obj!).GetOrCreateNew(idx);
            }
			else
			{
				obj = desc.GetValue(obj);
			}
		}

		return false;
	}

	/// <summary>
	/// For each attributed property, in the order the cache returns them, tries three matches: the
	/// attribute name equals the current segment; it equals all remaining segments joined with
	/// dots; or the segment is a numeric index and the attribute name is itself an index token,
	/// which marks an indexer and returns the index argument. The first property that matches wins.
	/// Example: remaining ["a","b"] matches an attribute named "a.b" through the joined form.
	/// </summary>
	private static bool TryGetMatchingProperty(
		[NotNull] this object obj,
		IReadOnlyList<string> key,
		int depth,
		[NotNullWhen(true)] out PropertyDescription? desc,
		out object?[]? indexes)
	{
		var type = obj.GetType();
		IReadOnlyList<PropertyInfo> props = Cache.GetTypeProperties(type);

		indexes = null;
		foreach (PropertyInfo prop in props)
		{
			ServerSettingAttribute? attr = Cache.GetPropertyAttribute(prop);
			if (attr == null)
				continue;

			var strippedKey = key[depth];
			if (attr.PropertyName == strippedKey)
			{
				desc = new PropertyDescription(prop, attr.IsEncoding1251, attr.IsEncodingUtf8);
				return true;
			}

			var fullKey = string.Join(".", key.Skip(depth));
			if (attr.PropertyName == fullKey)
			{
				desc = new PropertyDescription(prop, attr.IsEncoding1251, attr.IsEncodingUtf8);
				return true;
			}

			if (TokenHelper.TryParseArrayIndexToken(strippedKey, 0, int.MaxValue, out var idx))
			{
				if (TokenHelper.IsArrayIndexToken(attr.PropertyName))
				{
					indexes = new object[] { idx };
					desc = new PropertyDescription(prop, attr.IsEncoding1251, attr.IsEncodingUtf8);
					return true;
				}
			}
		}

		desc = null;
		return false;
	}

	#endregion

	#region Private methods

	private static bool SetProperty(
		[NotNull] object obj,
		[NotNull] PropertyInfo propertyInfo,
		string value)
	{
		// A false result only means the type has no converter; parse errors throw instead.
		if (!TryConvertTo(value, propertyInfo.PropertyType, out var converted))
			return false;

		propertyInfo.SetValue(obj, converted);

		return true;
	}

	private static bool SetIndexer(
		[NotNull] object obj,
		[NotNull] PropertyInfo propertyInfo,
		object?[]? indexes,
		string value)
	{
		if (!TryConvertTo(value, propertyInfo.PropertyType, out var converted))
			return false;

		propertyInfo.SetValue(obj, converted, indexes);

		return true;
	}

	private static bool SetArrayElement(
		[NotNull] Array array,
		int idx,
		[NotNull] Type elementType,
		string value)
	{
		if (!TryConvertTo(value, elementType, out var converted))
			return false;

		array.SetValue(converted, idx);

		return true;
	}

	private static bool ResetProperty(
		[NotNull] object obj,
		[NotNull] PropertyInfo propertyInfo,
		string _)
	{
		var defaultValue = DefaultsValues.TryGetValue(propertyInfo.PropertyType, out var defaults) ? defaults : null;
		propertyInfo.SetValue(obj, defaultValue);

		return true;
	}

	private static bool ResetIndexer(
		[NotNull] object obj,
		[NotNull] PropertyInfo propertyInfo,
		object?[]? indexes,
		string _)
	{
		var defaultValue = DefaultsValues.TryGetValue(propertyInfo.PropertyType, out var defaults) ? defaults : null;
		propertyInfo.SetValue(obj, defaultValue, indexes);

		return true;
	}

	private static bool ResetArrayElement(
		[NotNull] Array array,
		int idx,
		[NotNull] Type elementType,
		string _)
	{
		var defaultValue = DefaultsValues.TryGetValue(elementType, out var defaults) ? defaults : null;
		array.SetValue(defaultValue, idx);

		return true;
	}

	/// <summary>
	/// A type counts as a leaf for the walk when, and only when, Conversions can parse it.
	/// </summary>
	private static bool IsKnownType([NotNull] Type type) => Conversions.ContainsKey(type);

	private static bool TryConvertTo(
		[NotNull] this string value,
		[NotNull] Type type,
		[NotNullWhen(true)] out object? result)
	{
		if (Conversions.TryGetValue(type, out Func<string, object>? conv))
		{
			result = conv(value);
			return true;
		}

		result = null;
		return false;
	}

	#endregion
}
