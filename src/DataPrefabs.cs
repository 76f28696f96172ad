/*
 * Create puts each new object under one shared inactive holder unless a parent is given.
 * AddComponent resolves the class in this assembly and fills its fields with JsonUtility. It then
 * sets scene references from "$path" objects (LinkScene) and swaps database copies for the live
 * entries (Link). Link walks the serialized fields of types from this assembly, going into
 * [Serializable] plain objects and list elements down to depth 8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using Mimenia.SDK;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Prefabs that data describes: objects kept under an inactive holder, so that their scripts do not
/// run and Instantiate makes live copies of them. A component is given by its full class name and its
/// serialized fields as JSON; database entries named in it ({"$type": "ItemData", "id": 3}) become the
/// database's own entries, as an asset reference would; a scene object named by its path
/// ({"$path": "GUI/MainInterface/peopleButton"}) fills a field of a component or GameObject type, as a
/// reference to the scene would.
/// </summary>
public static class DataPrefabs
{
	private static GameObject holder;

	public static GameObject Create(string _name, Transform _parent = null)
	{
		if (_parent == null)
		{
			if (holder == null)
			{
				// Made lazily on the first call with no parent, and made again if it has been
				// destroyed.
				holder = new GameObject("Prefabs");
				holder.SetActive(false);
			}
			_parent = holder.transform;
		}
		GameObject result = new GameObject(_name);
		result.transform.SetParent(_parent, false);
		return result;
	}

	public static Component AddComponent(GameObject _object, string _type, string _fields)
	{
		// Only this assembly is searched, so classes from other assemblies, including engine
		// components, are reported as missing.
		Type type = typeof(DataPrefabs).Assembly.GetType(_type ?? string.Empty);
		if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
		{
			Debug.LogError(_object.name + ": no component class " + _type);
			return null;
		}
		Component component = _object.AddComponent(type);
		if (!string.IsNullOrEmpty(_fields))
		{
			JsonUtility.FromJsonOverwrite(_fields, component);
			// This runs after the overwrite, so fields given by path end up with the scene object
			// whatever JsonUtility put there.
			LinkScene(component, _fields);
		}
		// Link runs even when no fields are given, so default field values that hold database
		// entries are still replaced.
		Link(component, 0);
		return component;
	}

	private static void LinkScene(Component _component, string _fields)
	{
		using (JsonDocument json = JsonDocument.Parse(_fields))
			foreach (JsonProperty property in json.RootElement.EnumerateObject())
			{
				FieldInfo field = null;
				// The loop climbs base types because GetField on a derived type does not return
				// private fields declared in its base classes.
				for (Type type = _component.GetType(); field == null && type != null; type = type.BaseType)
					field = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field == null)
					continue;
				if (property.Value.ValueKind == JsonValueKind.Object && property.Value.TryGetProperty("$path", out JsonElement path))
					field.SetValue(_component, SceneObject(path.GetString(), field.FieldType));
				else if (property.Value.ValueKind == JsonValueKind.Array && field.FieldType.IsArray)
				{
					List<JsonElement> items = new List<JsonElement>(property.Value.EnumerateArray());
					// An array is replaced only when every element is a "$path" object; an empty
					// or mixed array keeps what JsonUtility set.
					if (items.Count == 0 || !items.TrueForAll(i => i.ValueKind == JsonValueKind.Object && i.TryGetProperty("$path", out _)))
						continue;
					Type element = field.FieldType.GetElementType();
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(SceneObject(items[i].GetProperty("$path").GetString(), element), i);
					field.SetValue(_component, array);
				}
			}
	}

	private static Object SceneObject(string _path, Type _type)
	{
		// When no object is found, an error is logged and null is returned. For any field type
		// other than GameObject, the component of that type is returned instead of the object.
		GameObject found = GameObject.Find(_path);
		if (found == null)
			Debug.LogError("No scene object " + _path);
		else if (_type != typeof(GameObject))
			return found.GetComponent(_type);
		return found;
	}

	private static void Link(object _target, int _depth)
	{
		// The depth cap ends recursion through nested or self-referencing serializable objects;
		// links nested deeper than 8 levels are left as loaded.
		if (_target == null || _depth > 8)
			return;
		// Scanning stops at the first base type outside this assembly, so engine base classes such
		// as MonoBehaviour are never scanned.
		for (Type type = _target.GetType(); type != null && type.Assembly == typeof(DataPrefabs).Assembly; type = type.BaseType)
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Follows Unity's serialization rule: a field must be public or marked
				// [SerializeField], and not readonly or [NonSerialized].
				if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
					continue;
				object value = field.GetValue(_target);
				IList list = value as IList;
				if (list != null)
				{
					for (int i = 0; i < list.Count; i++)
					{
						// Arrays also implement IList, so their elements are replaced in place
						// without reassigning the field.
						list[i] = Linked(list[i]);
						Walk(list[i], _depth);
					}
				}
				else if (value != null && !(value is string) && !value.GetType().IsValueType)
				{
					object linked = Linked(value);
					// A replaced entry is not walked; the live database entry is left as it is.
					if (!ReferenceEquals(linked, value))
						field.SetValue(_target, linked);
					else
						Walk(value, _depth);
				}
			}
	}

	private static void Walk(object _value, int _depth)
	{
		// Only [Serializable] plain classes are entered; Unity objects are references, not nested
		// data.
		if (_value != null && !(_value is Object) && _value.GetType().IsDefined(typeof(SerializableAttribute), false))
			Link(_value, _depth + 1);
	}

	private static object Linked(object _value)
	{
		DatabaseEntry entry = _value as DatabaseEntry;
		// Only entries with no Owner are matched. The first database holding an entry with the
		// same id and exactly the same type supplies the replacement.
		if (entry != null && entry.Owner == null)
			foreach (Database database in Object.FindObjectsOfType<Database>())
			{
				DatabaseEntry own = database[entry.id];
				if (own != null && own.GetType() == entry.GetType())
					return own;
			}
		QuestData quest = _value as QuestData;
		// A quest not held by the quest database is swapped for the database quest with the same
		// id, or kept when there is none.
		if (quest != null && QuestDatabase.Instance != null && !QuestDatabase.Instance.Quests.Contains(quest))
			return QuestDatabase.Instance[quest.id] ?? quest;
		return _value;
	}
}
