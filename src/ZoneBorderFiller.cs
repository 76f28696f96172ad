/*
 * A border plane holding an element and an inward move distance. Its SetSize override ignores the
 * bounds it is given.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ZoneBorderFiller : ZoneBorderPlane
{
	public ZoneBorderElement Part;
	public float MoveInsideDistance = 1;

	public override void SetSize(Vector3 _min, Vector3 _max)
	{
	}
}
