using UnityEngine;

namespace Mimenia.SDK
{
	// Shows one of several looks of an object: only Modes[Mode] is active. Without a Modes list the
	// object's own children are the modes, in order.
	public class EntityModeSwitcher : MonoBehaviour
	{
		public GameObject[] Modes = new GameObject[0];

		private int mode;

		public int Mode
		{
			get { return mode; }
			set
			{
				mode = value;
				if (Modes != null && Modes.Length > 0)
				{
					for (int i = 0; i < Modes.Length; i++)
						if (Modes[i] != null)
							Modes[i].SetActive(i == mode);
				}
				else
				{
					for (int i = 0; i < transform.childCount; i++)
						transform.GetChild(i).gameObject.SetActive(i == mode);
				}
			}
		}
	}
}
