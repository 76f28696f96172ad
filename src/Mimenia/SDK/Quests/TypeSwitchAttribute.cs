using System;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Marks an int field as an id in the given database, for the inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TypeSwitchAttribute : Attribute
	{
		public readonly Type DatabaseType;

		public TypeSwitchAttribute(Type _databaseType)
		{
			DatabaseType = _databaseType;
		}
	}
}
