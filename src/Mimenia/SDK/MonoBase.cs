using UnityEngine;

namespace Mimenia.SDK
{
	// A plain behaviour to host coroutines on a temporary object.
	public class MonoBase : MonoBehaviour
	{
	}
}
