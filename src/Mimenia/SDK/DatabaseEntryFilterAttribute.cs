using System;
using UnityEngine;

namespace Mimenia.SDK
{
	// Limits the entries offered for a database entry field, optionally to one category.
	[AttributeUsage(AttributeTargets.Field)]
	public class DatabaseEntryFilterAttribute : PropertyAttribute
	{
		public readonly string Category;

		public DatabaseEntryFilterAttribute(string _category = null)
		{
			Category = _category;
		}
	}
}
