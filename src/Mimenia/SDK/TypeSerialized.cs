using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	// A script type kept by name, so that data can name a behaviour or a manager class. The name is a full type
	// name ("Mimenia.SDK.Quests.QuestManagerBoard") or, when unique, the plain class name.
	[Serializable]
	public class TypeSerialized
	{
		public string TypeName;

		[NonSerialized]
		private Type type;
		[NonSerialized]
		private string resolvedName;

		private static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();

		public TypeSerialized()
		{
		}

		public TypeSerialized(Type _type)
		{
			Type = _type;
		}

		public Type Type
		{
			get
			{
				if (resolvedName != TypeName)
				{
					type = Find(TypeName);
					resolvedName = TypeName;
				}
				return type;
			}
			set
			{
				type = value;
				TypeName = value != null ? value.FullName : null;
				resolvedName = TypeName;
			}
		}

		public static implicit operator Type(TypeSerialized _type)
		{
			return _type != null ? _type.Type : null;
		}

		private static Type Find(string _name)
		{
			if (string.IsNullOrEmpty(_name))
				return null;
			Type result;
			if (found.TryGetValue(_name, out result))
				return result;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				result = assembly.GetType(_name, false);
				if (result != null)
					break;
			}
			if (result == null)
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = assembly.GetTypes(); }
					catch (System.Reflection.ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
					result = Array.Find(types, t => t.Name == _name);
					if (result != null)
						break;
				}
			}
			if (result == null)
				Debug.LogError("Type " + _name + " not found");
			found[_name] = result;
			return result;
		}
	}

	// Limits the types offered for a TypeSerialized field to those deriving from BaseType.
	[AttributeUsage(AttributeTargets.Field)]
	public class TypeSerialisedFilterAttribute : PropertyAttribute
	{
		public readonly Type BaseType;

		public TypeSerialisedFilterAttribute(Type _baseType)
		{
			BaseType = _baseType;
		}
	}
}
