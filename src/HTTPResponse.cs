/*
 * Walks a parsed JSON tree by path and converts what it finds. GetData resolves the flattened
 * path, and each Decode method passes the node it reaches to ToType, which recurses through ToList
 * for arrays and ToObject for dictionaries. The class only reads the tree, so the HTTPResponse
 * objects that DecodeArr and DecodeDic return wrap parts of the same tree rather than copies. A
 * string step reads a dictionary key; any other step is converted to an int index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// A read-only view of a server answer as the JSON reader gives it: dictionaries with string keys,
/// arrays, numbers, strings, booleans and nulls. Every Decode* takes a path of array indexes and
/// dictionary keys from this node (an object[] in the path is read as its own parts); a path that
/// leads nowhere gives the type's empty value.
/// </summary>
public class HTTPResponse
{
	private readonly object data;

	public HTTPResponse(object data)
	{
		this.data = data;
	}

	public object GetData(params object[] path)
	{
		object node = data;
		// Nested object[] steps are unrolled, so GetData("a", new object[] { 0, "b" }) walks a,
		// then 0, then b.
		foreach (object step in Flatten(path))
		{
			if (step is string)
			{
				IDictionary<string, object> dic = node as IDictionary<string, object>;
				if (dic == null || !dic.TryGetValue((string)step, out node))
					return null;
			}
			else
			{
				IList list = node as IList;
				// A step that cannot convert to int throws here instead of returning null; a long
				// 2 becomes index 2.
				int index = Convert.ToInt32(step, CultureInfo.InvariantCulture);
				// A missing key, a bad index, or a step into a non-container all give null, which
				// ToType turns into the type's default.
				if (list == null || index < 0 || index >= list.Count)
					return null;
				node = list[index];
			}
		}
		return node;
	}

	public bool IsDataNull()
	{
		return data == null;
	}

	/// <summary>
	/// True when the path leads nowhere, to null, or to an empty string, array or dictionary.
	/// </summary>
	public bool IsEmpty(params object[] path)
	{
		object node = GetData(path);
		if (node is string)
			return ((string)node).Length == 0;
		// Dictionary and list nodes are both ICollection; numbers and booleans are never empty.
		if (node is ICollection)
			return ((ICollection)node).Count == 0;
		return node == null;
	}

	public int DecodeInt(params object[] path)
	{
		return (int)ToType(GetData(path), typeof(int));
	}

	public long DecodeInt64(params object[] path)
	{
		return (long)ToType(GetData(path), typeof(long));
	}

	public ulong DecodeUInt64(params object[] path)
	{
		return (ulong)ToType(GetData(path), typeof(ulong));
	}

	public bool DecodeBool(params object[] path)
	{
		return (bool)ToType(GetData(path), typeof(bool));
	}

	public string DecodeStr(params object[] path)
	{
		return (string)ToType(GetData(path), typeof(string));
	}

	public HTTPResponse[] DecodeArr(params object[] path)
	{
		IList list = GetData(path) as IList;
		if (list == null)
			return new HTTPResponse[0];

		HTTPResponse[] arr = new HTTPResponse[list.Count];
		for (int i = 0; i < arr.Length; i++)
			arr[i] = new HTTPResponse(list[i]);
		return arr;
	}

	public int DecodeArrCnt(params object[] path)
	{
		IList list = GetData(path) as IList;
		return list == null ? 0 : list.Count;
	}

	public Dictionary<string, HTTPResponse> DecodeDic(params object[] path)
	{
		Dictionary<string, HTTPResponse> result = new Dictionary<string, HTTPResponse>();
		IDictionary<string, object> dic = GetData(path) as IDictionary<string, object>;
		if (dic != null)
		{
			foreach (KeyValuePair<string, object> pair in dic)
				result[pair.Key] = new HTTPResponse(pair.Value);
		}
		return result;
	}

	/// <summary>
	/// Builds a T from the node: a dictionary's keys set the members of the same name (also those
	/// with a private setter); other nodes are converted to T itself.
	/// </summary>
	public T Decode<T>(params object[] path)
	{
		return (T)ToType(GetData(path), typeof(T));
	}

	private static IEnumerable<object> Flatten(object[] path)
	{
		foreach (object step in path)
		{
			if (step is object[])
			{
				foreach (object inner in Flatten((object[])step))
					yield return inner;
			}
			else
			{
				yield return step;
			}
		}
	}

	private static object ToType(object value, Type type)
	{
		Type underlying = Nullable.GetUnderlyingType(type);
		if (value == null)
			return (type.IsValueType && underlying == null) ? Activator.CreateInstance(type) : null;
		if (underlying != null)
			type = underlying;
		// Nullable is unwrapped first, so a long node asked for as long? comes back unchanged.
		if (type.IsInstanceOfType(value))
			return value;
		if (type == typeof(HTTPResponse))
			return new HTTPResponse(value);
		if (type == typeof(string))
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		if (type.IsEnum)
		{
			// Names match without regard to case; numbers go through Int64, so a node of 3 gives
			// the member whose value is 3.
			if (value is string)
				return Enum.Parse(type, (string)value, true);
			return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}
		if (type == typeof(DateTime))
			return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).ToUniversalTime();
		// Only "1" or "true" (in any case) give true. This check comes before the IConvertible
		// step, because Convert.ChangeType would throw on a string like "1".
		if (type == typeof(bool) && value is string)
			return (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		// Strings are IConvertible, so they never reach this list branch.
		if (value is IList)
			return ToList((IList)value, type);
		if (value is IDictionary<string, object>)
			return ToObject((IDictionary<string, object>)value, type);
		// This is reached, for example, when a list node is asked for as a type that is neither an
		// array nor an IList.
		throw new InvalidCastException("Cannot decode " + value.GetType().Name + " as " + type.Name);
	}

	private static object ToList(IList values, Type type)
	{
		if (type.IsArray)
		{
			Array arr = Array.CreateInstance(type.GetElementType(), values.Count);
			for (int i = 0; i < values.Count; i++)
				arr.SetValue(ToType(values[i], type.GetElementType()), i);
			return arr;
		}
		IList list = (IList)Activator.CreateInstance(type);
		// A non-generic list type gets its elements as they are, since the element type falls back
		// to object.
		Type elementType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
		foreach (object item in values)
			list.Add(ToType(item, elementType));
		return list;
	}

	private static object ToObject(IDictionary<string, object> values, Type type)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
		// Passing true lets a type with only a non-public parameterless constructor be built.
		object obj = Activator.CreateInstance(type, true);
		foreach (KeyValuePair<string, object> pair in values)
		{
			// With IgnoreCase, a key "deckidx" sets DeckIdx. A property without any setter falls
			// through to a field of the same name, and keys that match nothing are skipped.
			PropertyInfo property = type.GetProperty(pair.Key, flags);
			if (property != null && property.GetSetMethod(true) != null)
			{
				property.SetValue(obj, ToType(pair.Value, property.PropertyType));
				continue;
			}
			FieldInfo field = type.GetField(pair.Key, flags);
			if (field != null)
				field.SetValue(obj, ToType(pair.Value, field.FieldType));
		}
		return obj;
	}
}
