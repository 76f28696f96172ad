/*
 * A town unit that reports a fixed half-size of 3.5.
 */
using UnityEngine;

public class TownUnitCar : TownUnit
{
	protected override float GetHalfSize()
	{
		return 3.5f;
	}
}
