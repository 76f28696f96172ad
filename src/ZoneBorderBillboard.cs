/*
 * A border decoration that picks one of several sprite variants, then scales, offsets, flips and
 * billboards it, returning a random size from that variant's range. Picks are weighted against
 * repeats using static weights shared by all billboards. A coroutine on a temporary object creates
 * the weights, waits one frame, then clears them and destroys the object. The lowered weights
 * therefore persist only among billboards initialized within that frame.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using MonoBehaviour = Mimenia.SDK.MonoBase;

public class ZoneBorderBillboard : ZoneBorderElement
{
	[SerializeField] private Variant[] Variants;
	static double[] variantChances;
	static double variantChancesSum;
	static Coroutine chanceRoutine;

	static System.Collections.IEnumerator RChanceRoutine(GameObject _tempOwner, int _count)
	{
		// Every weight starts at 1, so the sum equals the count.
		variantChances = new double[_count];
		for (int i = variantChances.Length - 1; i >= 0; i--)
		{
			variantChances[i] = 1;
		}
		variantChancesSum = _count;
		yield return null;

		
		chanceRoutine = null;
		variantChances = null;
		variantChancesSum = 0;
		DestroyImmediate(_tempOwner);
	}

	public override float Init(Side _side)
	{
		// A billboard with another variant count gets weights of its own size.
		if (chanceRoutine == null || variantChances.Length != Variants.Length)
		{
			GameObject go = new GameObject();

			// StartCoroutine runs the routine up to its first yield at once, so the weights exist
			// before the pick below.
			chanceRoutine = go.AddComponent<MonoBehaviour>().StartCoroutine(RChanceRoutine(go, Variants.Length));
		}
		int chosenItem = 0;

		// This is a roulette pick that walks down from the last index, subtracting weights until
		// rand reaches the remaining sum. With weights [1, 1, 0.7] and rand 1.5: at i = 2 the
		// remainder is 2.0, which fails; at i = 1 it is 1.0, so index 1 is chosen.
		double rand = Random.value*variantChancesSum;
		double chance = variantChancesSum;
		for (int i = variantChances.Length - 1; i >= 0; i--)
		{
			chance -= variantChances[i];
			if (rand >= chance)
			{
				chosenItem = i;
				break;
			}
		}

		// The sum is kept equal to the total of the weights. A weight of 1 becomes 0.7 and the sum
		// drops by 0.3.
		double chanceReplaceValue = variantChances[chosenItem]*0.7;
		variantChancesSum -= (variantChances[chosenItem] - chanceReplaceValue);
		variantChances[chosenItem] = chanceReplaceValue;
		Variant randVariant = Variants[chosenItem];
		// When the side is not randomized, odd side values flip the sprite.
		bool flipSide = randVariant.RandomizeSide ? Choose(new []{true, false}) : ((byte)_side % 2 != 0);
		Trans.localScale = Vector3.one * randVariant.Scale;
		Trans.Translate((Vector3.one).RandomXZ(-randVariant.PositionRandomOffset, randVariant.PositionRandomOffset), Space.World);
		Renderer.sprite = randVariant.Sprite;
		Billboard.ApplyBillboardRotation(this.transform, Camera.main);
		Renderer.flipX = flipSide;

		Renderer.sortingOrder = -1;

		return Random.Range(randVariant.SizeMin, randVariant.SizeMax);
	}

	[System.Serializable]
	class Variant
	{
		public Sprite Sprite;
		public float Scale = 1;
		public bool RandomizeSide = true;
		public float SizeMin = 0.8f;
		public float SizeMax = 2;
		public float PositionRandomOffset = 0.2f;
	}
}
