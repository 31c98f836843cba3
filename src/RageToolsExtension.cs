using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

/// <summary>
/// Turns saved data (CarData, CarAddOnData[]) into a string for PlayerPrefs and back. Like Unity's
/// own serialization it writes fields only: public ones and non-public ones marked
/// [SerializeField], but not those marked [NonSerialized].
/// </summary>
public static class RageToolsExtension
{
	private static readonly JsonSerializerOptions options = CreateOptions();

	public static string Serialize<T>(T obj)
	{
		return JsonSerializer.Serialize(obj, options);
	}

	/// <summary>
	/// Gives the default (null for classes and arrays) when the string is empty or not a saved
	/// value of that type.
	/// </summary>
	public static T Deserialize<T>(this string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return default(T);
		}

		try
		{
			return JsonSerializer.Deserialize<T>(s, options);
		}
		catch (JsonException)
		{
			return default(T);
		}
	}

	private static JsonSerializerOptions CreateOptions()
	{
		DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
		resolver.Modifiers.Add(UseSerializedFieldsOnly);

		JsonSerializerOptions jsonOptions = new JsonSerializerOptions();
		jsonOptions.IncludeFields = true;
		jsonOptions.TypeInfoResolver = resolver;
		return jsonOptions;
	}

	private static void UseSerializedFieldsOnly(JsonTypeInfo typeInfo)
	{
		if (typeInfo.Kind != JsonTypeInfoKind.Object)
		{
			return;
		}

		// Properties and [NonSerialized] public fields are dropped.
		for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
		{
			ICustomAttributeProvider member = typeInfo.Properties[i].AttributeProvider;
			FieldInfo publicField = member as FieldInfo;
			if (publicField == null || IsNonSerialized(publicField))
			{
				typeInfo.Properties.RemoveAt(i);
			}
		}

		// Non-public [SerializeField] fields of the type and its base classes are added.
		for (Type type = typeInfo.Type; type != null && type != typeof(object); type = type.BaseType)
		{
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			foreach (FieldInfo field in fields)
			{
				if (IsNonSerialized(field) || !field.IsDefined(typeof(SerializeField), true))
				{
					continue;
				}

				FieldInfo captured = field;
				JsonPropertyInfo property = typeInfo.CreateJsonPropertyInfo(field.FieldType, field.Name);
				property.Get = obj => captured.GetValue(obj);
				property.Set = (obj, value) => captured.SetValue(obj, value);
				typeInfo.Properties.Add(property);
			}
		}
	}

	private static bool IsNonSerialized(FieldInfo field)
	{
		return (field.Attributes & FieldAttributes.NotSerialized) != 0;
	}
}
