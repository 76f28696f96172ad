// Bubble and objective icons; the byte value indexes Bubbles.Icons, so the order follows that array.
public enum Icons : byte
{
	noone,
	k_YesNo_Cancel,
	coinIcon,
	basket_start,
	area,
	wip,
	citizen
}
