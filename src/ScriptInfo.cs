/*
 * Lists, once per requested type, every concrete class in the loaded assemblies that is assignable
 * to it, except the type itself. Get caches the list, so assemblies loaded later are not seen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

// What the game's assemblies hold about a script type: its concrete subtypes.
public class ScriptInfo
{
	private static readonly Dictionary<Type, ScriptInfo> cache = new Dictionary<Type, ScriptInfo>();

	public readonly Type Type;
	private readonly List<Type> subtypes = new List<Type>();

	private ScriptInfo(Type _type)
	{
		Type = _type;
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// The exception still carries the types that did load; those that failed are null,
				// which the filter below skips.
				types = e.Types;
			}
			foreach (Type t in types)
			{
				if (t != null && t != _type && !t.IsAbstract && !t.IsInterface && _type.IsAssignableFrom(t))
					subtypes.Add(t);
			}
		}
	}

	public IEnumerable<Type> Subtypes
	{
		get { return subtypes; }
	}

	public static ScriptInfo Get(Type _type)
	{
		ScriptInfo info;
		if (!cache.TryGetValue(_type, out info))
		{
			info = new ScriptInfo(_type);
			cache.Add(_type, info);
		}
		return info;
	}
}
