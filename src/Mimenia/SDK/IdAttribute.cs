using System;
using UnityEngine;

namespace Mimenia.SDK
{
	// Marks an int field (or a list of them) as ids of entries of the given database.
	[AttributeUsage(AttributeTargets.Field)]
	public class IdAttribute : PropertyAttribute
	{
		public readonly Type DatabaseType;

		public IdAttribute(Type _databaseType)
		{
			DatabaseType = _databaseType;
		}
	}
}
