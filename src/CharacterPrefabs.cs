using System;
using UnityEngine;

// The characters that speak in dialogs; the first one speaks when a dialog names nobody.
public class CharacterPrefabs : MonoBehaviour
{
	[Serializable]
	public class Character
	{
		public string Name;
		public GameObject Prefab;
	}

	public static CharacterPrefabs Instance;

	public Character[] Prefabs = new Character[0];

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
