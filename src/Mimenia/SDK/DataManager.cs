using UnityEngine;

namespace Mimenia.SDK
{
	// The game's databases, found in the scene on first use (and again if the scene was replaced).
	public static class DataManager
	{
		private static ItemDatabase itemDatabase;
		private static EntityDatabase entityDatabase;

		public static ItemDatabase items
		{
			get { return Find(ref itemDatabase); }
		}

		public static EntityDatabase entities
		{
			get { return Find(ref entityDatabase); }
		}

		private static T Find<T>(ref T _cache) where T : Database
		{
			if (_cache == null)
				_cache = Object.FindObjectOfType<T>();
			return _cache;
		}
	}
}
