/*
 * A fence border element whose length is its Gap. The side's parity picks the rotation and whether
 * the half-gap offset goes along X or Z, so a gap of 1.5 shifts the fence by 0.75.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ZoneBorderFence : ZoneBorderElement
{
	public Sprite FenceFront;
	public Sprite FenceBack;
	public float Gap = 1.5f;

	public override float Init(Side _side)
	{
		// Side values below FrontRight use the back sprite.
		Renderer.sprite = _side < Side.FrontRight ? FenceBack : FenceFront;
		Renderer.sortingOrder = -1;
		// Even sides turn 180° and shift along X, while odd sides turn 90° and shift along Z.
		Trans.localRotation = ((byte) _side%2 == 0) ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 90, 0);
		Trans.localPosition = ((byte) _side%2 == 0) ? new Vector3(Gap*0.5f, 0, 0) : new Vector3(0, 0, Gap*0.5f);
		return Gap;
	}
}
