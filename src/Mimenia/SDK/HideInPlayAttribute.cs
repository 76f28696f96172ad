using System;
using UnityEngine;

namespace Mimenia.SDK
{
	// Hides a field from the inspector while the game runs.
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInPlayAttribute : PropertyAttribute
	{
	}
}
